/*
 * Collects report parameters in a dictionary keyed by parameter index and turns them into a
 * ReportParameters object. The builder is seeded either from an existing ReportParameters, copying
 * its parameters and its title, export mode, report id and verify flag, or from a bare dictionary.
 * Typed properties read well-known slots straight from the dictionary and write them through
 * SetParameter, which creates a SpecialReportParameter when a slot is missing. Build then hands
 * the dictionary and the four header properties to a new ReportParameters; Count and enumeration
 * differ in whether those special entries are seen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using TalbeVia.Common.Client.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Report;
using TalbeVia.CommonTypes.Utils;
namespace Talbevia.Client.CommonTypes
{
    /// <summary>
    /// Предоставляет возможность формирования содержимого для CommonTypes.ReportParameters.
    /// </summary>
    public class ReportParametersBuilder : IEnumerable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportParametersBuilder"/> class.
        /// </summary>
        /// <param name="parameters">
        /// Источник параметров для билдера.
        /// </param>
        public ReportParametersBuilder(ReportParameters parameters)
        {
            // Each parameter is keyed by its Id; Dictionary.Add throws ArgumentException when two
            // source parameters share an Id, so the source must not repeat ids.
            foreach (ReportParameter entity in parameters)
            {
                _parameters.Add(entity.Id, entity);
            }
            // The header values are taken only in this constructor; the dictionary constructor
            // leaves them at their defaults.
            ParamsWindowTitle = parameters.ParamsWindowTitle;
            FastReportExportMode = parameters.FastReportExportMode;
            ReportID = parameters.ReportID;
            VerifyFunction = parameters.VerifyFunction;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportParametersBuilder"/> class.
        /// </summary>
        /// <param name="parameters">
        /// Источник параметров для билдера.
        /// </param>
        public ReportParametersBuilder(Dictionary<int, ReportParameter> parameters)
        {
            // Here ReportID stays 0, ParamsWindowTitle null, VerifyFunction false and
            // FastReportExportMode at its enum default unless the caller sets them before Build.
            _parameters.AddAll(parameters);
        }

        /// <summary>
        /// Предоставляет размер коллекции параметров.
        /// </summary>
        public int Count
        {
            get
            {
                // Entries whose exact runtime type is SpecialReportParameter are subtracted, so
                // slots added through the typed setters are not counted: for example, five entries
                // of which two are special give a Count of 3.
                return
                    _parameters.Count
                    - _parameters.Values.Count(value => value.GetType() == typeof(SpecialReportParameter));
            }
        }

        /// <summary>
        /// Идентификатор пользователя в Ф-ле прав доступа на выполнение задачи генерации отчета, указанный без учета трансформации.
        /// </summary>
        public Guid PhysicalUserID
        {
            get
            {
                // A missing slot yields Guid.Empty instead of the KeyNotFoundException the
                // dictionary indexer would throw.
                if (!_parameters.ContainsKey(ReportParameters.PhysicalUserIDParameterIndex))
                {
                    return Guid.Empty;
                }
                // The setter stores GuidHelper.ConvertToInt of the Guid, not the Guid itself, and
                // this line converts that stored value back with GuidHelper.GetGuid.
                return GuidHelper.GetGuid(_parameters[ReportParameters.PhysicalUserIDParameterIndex].Value);
            }

            set
            {
                // If the slot already exists only its Value changes and its name and control type
                // stay as they were; otherwise a new slot gets the EDIT control.
                SetParameter(
                    ReportParameters.PhysicalUserIDParameterIndex,
                    ReportParameters.PhysicalUserIDParameterName,
                    GuidHelper.ConvertToInt(value),
                    "EDIT");
            }
        }

        /// <summary>
        /// Идентификатор пользователя, инициирующего запрос на генерацию отчета.
        /// </summary>
        public Guid UserID
        {
            get
            {
                if (!_parameters.ContainsKey(ReportParameters.UserIDParameterIndex))
                {
                    return Guid.Empty;
                }
                // Same round trip through GuidHelper as PhysicalUserID, on the user id slot.
                return GuidHelper.GetGuid(_parameters[ReportParameters.UserIDParameterIndex].Value);
            }

            set
            {
                // Writing Guid.Empty still creates or updates the slot; it does not remove it.
                SetParameter(
                    ReportParameters.UserIDParameterIndex,
                    ReportParameters.UserIDParameterName,
                    GuidHelper.ConvertToInt(value), 
                    "EDIT");
            }
        }

        /// <summary>
        /// Идентификаторы объекта, для которого или для списка которых генерируется отчет.
        /// </summary>
        public string SelectedObjectsIDs
        {
            get
            {
                if (!_parameters.ContainsKey(ReportParameters.SelectedObjectsParameterIndex))
                {
                    // Absence yields null here, whereas the signature and certificate string
                    // properties below yield string.Empty.
                    return null;
                }
                return _parameters[ReportParameters.SelectedObjectsParameterIndex].ToString();
            }

            set
            {
                SetParameter(
                    ReportParameters.SelectedObjectsParameterIndex,
                    ReportParameters.SelectedObjectsParameterName,
                    value, 
                    "EDIT");
            }
        }

        /// <summary>
        /// Идентификатор выделенного объекта.
        /// </summary>
        public long SelectedObjectID
        {
            get
            {
                // There is no presence check: reading before the slot exists, for example on a
                // builder made from a dictionary without it, throws KeyNotFoundException.
                return CommonUtils.ConvertTo<long>(_parameters[ReportParameters.SelectedObjectParameterIndex].Value);
            }

            set
            {
                // Both slots receive the same long: setting 42 stores 42 in the single-object slot
                // and 42 in the selected-objects slot, so SelectedObjectsIDs then reflects the
                // same object.
                SetParameter(
                    ReportParameters.SelectedObjectParameterIndex,
                    ReportParameters.SelectedObjectParameterName,
                    value, 
                    "EDITNUMBER");
                // This second write replaces any list previously set through SelectedObjectsIDs;
                // setting SelectedObjectsIDs afterwards changes only the list slot and leaves
                // SelectedObjectID unchanged.
                SetParameter(
                    ReportParameters.SelectedObjectsParameterIndex,
                    ReportParameters.SelectedObjectsParameterName,
                    value, 
                    "EDIT");
            }
        }

        /// <summary>
        /// Дата проверки ЭП.
        /// </summary>
        public DateTime SignCheckDate
        {
            get
            {
                if (!_parameters.ContainsKey(ReportParameters.SignCheckDateParameterIndex))
                {
                    // An absent slot and a stored DateTime.MinValue look alike to callers.
                    return DateTime.MinValue;
                }
                // Conversion of the stored value is left to CommonUtils.ConvertTo<DateTime>, so a
                // slot filled from the source with another type relies on that helper.
                return CommonUtils.ConvertTo<DateTime>(_parameters[ReportParameters.SignCheckDateParameterIndex].Value);
            }

            set
            {
                // The EDITDATE control applies only when this call creates the slot.
                SetParameter(
                    ReportParameters.SignCheckDateParameterIndex,
                    ReportParameters.SignCheckDateParameterName,
                    value, 
                    "EDITDATE");
            }
        }

        /// <summary>
        /// Результат проверки командой ActiveX.
        /// </summary>
        public string SignCheckResult
        {
            get
            {
                if (!_parameters.ContainsKey(ReportParameters.SignCheckResultParameterIndex))
                {
                    // An empty result covers both an absent slot and a stored empty text.
                    return string.Empty;
                }
                return CommonUtils.ConvertTo<string>(_parameters[ReportParameters.SignCheckResultParameterIndex].Value);
            }

            set
            {
                SetParameter(
                    ReportParameters.SignCheckResultParameterIndex,
                    ReportParameters.SignCheckResultParameterName,
                    value, 
                    "EDIT");
            }
        }

        /// <summary>
        /// Дата подписания ЭП.
        /// </summary>
        public DateTime SignDate
        {
            get
            {
                if (!_parameters.ContainsKey(ReportParameters.SignDateParameterIndex))
                {
                    return DateTime.MinValue;
                }
                return CommonUtils.ConvertTo<DateTime>(_parameters[ReportParameters.SignDateParameterIndex].Value);
            }

            set
            {
                // Written the same way as SignCheckDate: the EDITDATE control applies only if this
                // call creates the slot.
                SetParameter(
                    ReportParameters.SignDateParameterIndex,
                    ReportParameters.SignDateParameterName,
                    value, 
                    "EDITDATE");
            }
        }

        /// <summary>
        /// Идентификатор ключа подписи пользователя, который подписал ЭП.
        /// </summary>
        public string SignKeyID
        {
            get
            {
                if (!_parameters.ContainsKey(ReportParameters.SignKeyIDParameterIndex))
                {
                    return string.Empty;
                }
                return CommonUtils.ConvertTo<string>(_parameters[ReportParameters.SignKeyIDParameterIndex].Value);
            }

            set
            {
                SetParameter(
                    ReportParameters.SignKeyIDParameterIndex,
                    ReportParameters.SignKeyIDParameterName,
                    value, 
                    "EDIT");
            }
        }

        /// <summary>
        /// Имя пользователя, который подписал ЭП.
        /// </summary>
        public string SignUser
        {
            get
            {
                if (!_parameters.ContainsKey(ReportParameters.SignUserParameterIndex))
                {
                    return string.Empty;
                }
                return CommonUtils.ConvertTo<string>(_parameters[ReportParameters.SignUserParameterIndex].Value);
            }

            set
            {
                SetParameter(
                    ReportParameters.SignUserParameterIndex,
                    ReportParameters.SignUserParameterName,
                    value,
                    "EDIT");
            }
        }

        /// <summary>
        /// Полный серитификат ключа подписи пользователя.
        /// </summary>
        public string SSKeyID
        {
            get
            {
                if (!_parameters.ContainsKey(ReportParameters.SSKeyIDParameterIndex))
                {
                    return string.Empty;
                }
                // All signature and certificate texts follow one pattern: string.Empty when
                // absent, ConvertTo<string> otherwise, EDIT control when created.
                return CommonUtils.ConvertTo<string>(_parameters[ReportParameters.SSKeyIDParameterIndex].Value);
            }

            set
            {
                SetParameter(
                    ReportParameters.SSKeyIDParameterIndex,
                    ReportParameters.SSKeyIDParameterName,
                    value, 
                    "EDIT");
            }
        }

        /// <summary>
        /// Сертификат пользователя, проверяющего ЭП.
        /// </summary>
        public string UserCertificateNumber
        {
            get
            {
                if (!_parameters.ContainsKey(ReportParameters.UserCertificateParameterIndex))
                {
                    return string.Empty;
                }
                return CommonUtils.ConvertTo<string>(_parameters[ReportParameters.UserCertificateParameterIndex].Value);
            }

            set
            {
                SetParameter(
                    ReportParameters.UserCertificateParameterIndex,
                    ReportParameters.UserCertificateParameterName,
                    value, 
                    "EDIT");
            }
        }

        /// <summary>
        /// Сертификат АРМ, выполнившего проверку ЭП.
        /// </summary>
        public string ServerCertificateNumber
        {
            get
            {
                if (!_parameters.ContainsKey(ReportParameters.ServerCertificateParameterIndex))
                {
                    return string.Empty;
                }
                return CommonUtils.ConvertTo<string>(_parameters[ReportParameters.ServerCertificateParameterIndex].Value);
            }

            set
            {
                SetParameter(
                    ReportParameters.ServerCertificateParameterIndex,
                    ReportParameters.ServerCertificateParameterName,
                    value,
                    "EDIT");
            }
        }

        /// <inheritdoc />
        public int ReportID { get; set; }

        /// <inheritdoc />
        public string ParamsWindowTitle { get; set; }

        /// <inheritdoc />
        public FastReportExportType FastReportExportMode { get; set; }

        /// <inheritdoc />
        public bool VerifyFunction { get; set; }

        /// <summary>
        /// Prepares instance of<see cref="ReportParameters"/> class.
        /// </summary>
        /// <returns>Instance of <see cref="ReportParameters"/> class.</returns>
        public ReportParameters Build()
        {
            // The builder's own dictionary is passed, special entries included, so slots filled by
            // the typed setters reach the result; the four header properties are applied after
            // construction by the object initializer.
            return
                new ReportParameters(_parameters)
                    {
                        ReportID = ReportID,
                        ParamsWindowTitle = ParamsWindowTitle,
                        VerifyFunction = VerifyFunction,
                        FastReportExportMode = FastReportExportMode
                    };
        }

        /// <summary>
        /// Предоставляет или инициализирует параметр по индексу.
        /// </summary>
        /// <param name="index">
        /// Индекс параметра.
        /// </param>
        /// <returns>
        /// Параметр в отчет по индексу.
        /// </returns>
        public ReportParameter this[int index]
        {
            get
            {
                // Read-only access: an absent index throws KeyNotFoundException, and new slots
                // arise only from the constructors or SetParameter.
                return _parameters[index];
            }
        }

        /// <summary>
        /// The single store behind every property, the indexer, Count and enumeration; keys are
        /// parameter indices, equal to ReportParameter.Id when seeded from ReportParameters.
        /// </summary>
        readonly Dictionary<int, ReportParameter> _parameters = new Dictionary<int, ReportParameter>();

        /// <summary>
        /// Инициализирует параметр билдера.
        /// </summary>
        /// <param name="index">
        /// Индекс параметра.
        /// </param>
        /// <param name="name">
        /// Наименование.
        /// </param>
        /// <param name="value">
        /// Значение.
        /// </param>
        /// <param name="control">
        /// Тип контрола для параметра.
        /// </param>
        private void SetParameter(int index, string name, object value, string control)
        {
            // The first write to an index creates a SpecialReportParameter carrying the given name
            // and control; existing entries, including ones copied from the source, are reused
            // whatever their type.
            if (!_parameters.ContainsKey(index))
            {
                var parameter = new SpecialReportParameter(index, name, control);
                _parameters.Add(index, parameter);
            }
            // The value is assigned in both branches, so repeated calls overwrite: calling twice
            // with 5 then 7 leaves one entry whose Value is 7.
            _parameters[index].Value = value;
        }

        /// <inheritdoc />
        public IEnumerator GetEnumerator()
        {
            // Yields KeyValuePair<int, ReportParameter> items rather than bare parameters, and
            // includes the special entries that Count leaves out, so the number of items
            // enumerated can exceed Count.
            return _parameters.GetEnumerator();
        }
    }
}
