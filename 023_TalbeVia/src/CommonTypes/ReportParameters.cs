/*
 * Holds report parameters in one list ordered by parameter number, along with report and export
 * settings that are serialized with it. The constructor sorts the incoming dictionary by key.
 * UserID and PhysicalUserID read and write system parameters at fixed negative numbers through
 * GetValue and SetValue. SetValue creates a missing parameter at the position that keeps the
 * order, and all enumerators walk this same list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TalbeVia.CommonConstants;
using TalbeVia.CommonTypes.Report;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.CommonTypes
{
    /// <summary>
    /// Параметры отчета в порядке номеров, с настройками выгрузки. Служебные параметры (пользователь,
    /// выбранные объекты, данные подписи) имеют отрицательные номера, чтобы не совпасть с номерами
    /// параметров шаблона (1, 2, ...).
    /// </summary>
    [Serializable]
    [DataContract]
    [KnownType(typeof(SpecialReportParameter))]
    [KnownType(typeof(ReportParameterComboBox))]
    [KnownType(typeof(ReportParameterEditButton))]
    public class ReportParameters : IReportParametersRuntime, IEnumerable<ReportParameter>
    {
        /// <summary>
        /// System parameters use distinct negative numbers from -1 down to -12, each paired with a
        /// name constant. SetValue uses these numbers both to find an existing parameter and to
        /// place a new one.
        /// </summary>
        public const int UserIDParameterIndex = -1;
        public const string UserIDParameterName = "UserID";
        public const int SelectedObjectsParameterIndex = -2;
        public const string SelectedObjectsParameterName = "SelectedObjects";
        public const int SelectedObjectParameterIndex = -3;
        public const string SelectedObjectParameterName = "SelectedObject";
        public const int PhysicalUserIDParameterIndex = -4;
        public const string PhysicalUserIDParameterName = "PhysicalUserID";
        public const int SignCheckDateParameterIndex = -5;
        public const string SignCheckDateParameterName = "SignCheckDate";
        public const int SignCheckResultParameterIndex = -6;
        public const string SignCheckResultParameterName = "SignCheckResult";
        public const int SignDateParameterIndex = -7;
        public const string SignDateParameterName = "SignDate";
        public const int SignKeyIDParameterIndex = -8;
        public const string SignKeyIDParameterName = "SignKeyID";
        public const int SignUserParameterIndex = -9;
        public const string SignUserParameterName = "SignUser";
        public const int SSKeyIDParameterIndex = -10;
        public const string SSKeyIDParameterName = "SSKeyID";
        public const int UserCertificateParameterIndex = -11;
        public const string UserCertificateParameterName = "UserCertificate";
        public const int ServerCertificateParameterIndex = -12;
        public const string ServerCertificateParameterName = "ServerCertificate";

        [DataMember]
        private List<ReportParameter> _parameters;

        /// <param name="parameters">Параметры по номерам; порядок - по возрастанию номера</param>
        public ReportParameters(IDictionary<int, ReportParameter> parameters)
        {
            // A dictionary {3: a, 1: b, -1: c} becomes [c, b, a]. The key, not the parameter's Id,
            // decides the position, while SetValue later assumes the list is ordered by Id.
            _parameters = parameters.OrderBy(p => p.Key).Select(p => p.Value).ToList();
        }

        public int Count
        {
            get { return _parameters.Count; }
        }

        /// <summary> Параметр по порядковому номеру в наборе </summary>
        public ReportParameter this[int index]
        {
            // The index is a position in the ordered list, not a parameter number: this[0] is the
            // parameter with the lowest number. An out-of-range index throws
            // ArgumentOutOfRangeException.
            get { return _parameters[index]; }
        }

        [DataMember]
        public int ReportID { get; set; }

        [DataMember]
        public string ParamsWindowTitle { get; set; }

        [DataMember]
        public bool VerifyFunction { get; set; }

        [DataMember]
        public FastReportExportType FastReportExportMode { get; set; }

        [DataMember]
        public bool WysiwygFastReport { get; set; }

        [DataMember]
        public bool AutoSize { get; set; }

        public Guid PhysicalUserID
        {
            // A missing parameter yields null, which GetGuid turns into Guid.Empty.
            get { return GuidHelper.GetGuid(GetValue(PhysicalUserIDParameterIndex)); }
            // The first assignment creates the system parameter, and the Guid is stored boxed as
            // its Value.
            set { SetValue(PhysicalUserIDParameterIndex, PhysicalUserIDParameterName, value); }
        }

        public Guid UserID
        {
            get { return GuidHelper.GetGuid(GetValue(UserIDParameterIndex)); }
            set { SetValue(UserIDParameterIndex, UserIDParameterName, value); }
        }

        public void SetReportID(int id)
        {
            ReportID = id;
        }

        /// <summary>
        /// Only the first parameter with this number is used; any later duplicates are ignored.
        /// </summary>
        private object GetValue(int index)
        {
            var parameter = _parameters.FirstOrDefault(p => p.Id == index);
            return parameter == null ? null : parameter.Value;
        }

        /// <summary> Служебный параметр создаётся при первой записи значения </summary>
        private void SetValue(int index, string name, object value)
        {
            var parameter = _parameters.FirstOrDefault(p => p.Id == index);
            if (parameter == null)
            {
                // New system parameters use the numeric edit control.
                parameter = new SpecialReportParameter(index, name, ReportControlNameConstants.EditNumber);
                // The insert position is the count of parameters with a smaller Id. For Ids [-4,
                // 1] and index -1 that count is 1, giving [-4, -1, 1]. This keeps ascending order
                // only if the list is already sorted by Id.
                _parameters.Insert(_parameters.Count(p => p.Id < index), parameter);
            }
            parameter.Value = value;
        }

        public IEnumerator<ReportParameter> GetEnumerator()
        {
            return _parameters.GetEnumerator();
        }

        /// <summary>
        /// The explicit interface enumerators cast the same items, so every view sees the same
        /// parameters in the same order.
        /// </summary>
        IEnumerator<IReportParameterRuntime> IReportParametersRuntime.GetEnumerator()
        {
            return _parameters.Cast<IReportParameterRuntime>().GetEnumerator();
        }

        IEnumerator<IReportParameter> IEnumerable<IReportParameter>.GetEnumerator()
        {
            return _parameters.Cast<IReportParameter>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
