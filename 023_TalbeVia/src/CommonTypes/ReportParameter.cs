using System;
using System.Runtime.Serialization;
using TalbeVia.CommonConstants;

namespace TalbeVia.CommonTypes
{
    /// <summary>
    /// Параметр отчета. В XML параметров отчета параметр записан элементом, текст которого - значение
    /// (ReportParametersParser.ToXml пишет его так же).
    /// </summary>
    [Serializable]
    [DataContract]
    [KnownType(typeof(SpecialReportParameter))]
    public class ReportParameter : IReportParameterRuntime
    {
        public ReportParameter(int id, string parameterName, string typeControl)
        {
            Id = id;
            ParameterName = parameterName;
            TypeControl = typeControl;
        }

        [DataMember]
        public int Id { get; private set; }

        [DataMember]
        public string ParameterName { get; private set; }

        /// <summary> Заголовок для пользователя; без заголовка - имя параметра </summary>
        public string Title
        {
            get { return ParameterName; }
        }

        [DataMember]
        public string TypeControl { get; private set; }

        [DataMember]
        public object Value { get; set; }

        [DataMember]
        public object DefaultValue { get; private set; }

        [DataMember]
        public bool Break { get; private set; }

        [DataMember]
        public int Width { get; private set; }

        /// <summary>
        /// Параметр из текста элемента XML: текст - значение, вводимое обычным полем
        /// </summary>
        public static ReportParameter Parse(string value, int index, string name)
        {
            return new ReportParameter(index, name, ReportControlNameConstants.Edit) { Value = value, DefaultValue = value };
        }

        public void SetParameterName(string newName)
        {
            ParameterName = newName;
        }

        public void SetParameterDefaultValue(object newValue)
        {
            DefaultValue = newValue;
        }

        public void SetParameterBreak(bool newValue)
        {
            Break = newValue;
        }

        public void SetParameterWidth(int newValue)
        {
            Width = newValue;
        }

        public override string ToString()
        {
            return Convert.ToString(Value);
        }
    }

    /// <summary>
    /// Служебный параметр, который заполняет система (пользователь, выбранные объекты, подпись)
    /// </summary>
    [Serializable]
    [DataContract]
    public class SpecialReportParameter : ReportParameter
    {
        public SpecialReportParameter(int id, string parameterName, string typeControl)
            : base(id, parameterName, typeControl)
        {
        }
    }

    /// <summary>
    /// Параметр со списком значений, которые выбираются запросом Condition
    /// </summary>
    [Serializable]
    [DataContract]
    public class ReportParameterComboBox : ReportParameter
    {
        public ReportParameterComboBox(int id, string parameterName)
            : base(id, parameterName, ReportControlNameConstants.ComboBox)
        {
        }

        [DataMember]
        public string Condition { get; set; }
    }

    /// <summary>
    /// Параметр, значение которого выбирается в окне по запросу Condition
    /// </summary>
    [Serializable]
    [DataContract]
    public class ReportParameterEditButton : ReportParameter
    {
        public ReportParameterEditButton(int id, string parameterName)
            : base(id, parameterName, ReportControlNameConstants.EditButton)
        {
        }

        [DataMember]
        public string Condition { get; set; }
    }
}
