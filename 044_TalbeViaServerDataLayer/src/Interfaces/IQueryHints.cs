namespace TalbeVia.Server.DataLayer.Interfaces
{
   /// <summary>
   /// Per-query switches that change how SQL is built and how rights and range checks are applied.
   /// </summary>
   public interface IQueryHints
   {
      int SerialNumber { get; set; }
      bool NonParameterized { get; set; }
      bool UpdateKeys { get; set; }
      /// <summary>
      /// Skip flags and the matching Force flags both exist for rights and range checks.
      /// </summary>
      bool SkipRightConstraintsCheck { get; set; }
      bool SkipRightConstraintsApply { get; set; }
      bool SkipRangeCheck { get; set; }
      bool ForceRightConstraints { get; set; }
      bool ForceRangeCheck { get; set; }

      /// <summary>
      /// Reads the results through a temporary table.
      /// </summary>
      bool ReadViaTempTable { get; set; }
      bool SkipObjectConstraint { get; set; }
      //Устанавливается из удаленного клиента, но не протаскивается в NetService и дальше
      bool TranslateCallResultToID { get; set; }

      //Используется в SDK Process (там нет receiverslist)
      bool SkipReceiversListCheck { get; set; }
      /// <summary>
      /// Uses COUNT DISTINCT when counting rows.
      /// </summary>
      bool CountDistinct { get; set; }
      bool SkipFullTextSearch { get; set; }
      bool SkipSqlFilterVerification { get; set; }
      bool ForceStrictInheritance { get; set; }
   }
}
