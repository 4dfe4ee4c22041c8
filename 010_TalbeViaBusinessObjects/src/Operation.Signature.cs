using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Security.Client;
using TalbeVia.Security.Client.Interfaces;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Подпись операции: операция - список подписей объектов операции (OBJECTESIGNS), ее собственная подпись (Sign)
    /// подписывает тип операции и пользовательские части этих подписей (см. <see cref="Sign"/>).
    /// </summary>
    public partial class Operation
    {
        protected override string ListName
        {
            get { return "OBJECTESIGNS"; }
        }

        private byte[] Signature
        {
            get { return Attributes["Sign"] as byte[]; }
        }

        /// <summary>
        /// Сведения о подписи операции; null, если операция не подписана.
        /// </summary>
        public SignInfo GetSignatureInfo()
        {
            byte[] sign = Signature;
            return sign == null ? null : SecurityContext.Current.GetSignInfo(sign, false);
        }

        /// <summary>
        /// Полные сведения о подписи операции (пользователя и сервера); null, если операция не подписана.
        /// </summary>
        public FullSignatureInfoEx FullSignatureInfo
        {
            get
            {
                byte[] sign = Signature;
                return sign == null ? null : SecurityContext.Current.GetFullSignatureInfoEx(sign);
            }
        }

        /// <summary>
        /// Проверка подписи операции над типом операции и подписями объектов.
        /// </summary>
        public SignCheckResult CheckSignature()
        {
            if (!SecurityContext.Current.Enabled)
                return SignCheckResult.SecurityDisabled;
            byte[] sign = Signature;
            if (sign == null)
                return SignCheckResult.NoSign;
            byte[][] objectSigns = SignRows().Select(row => (byte[])row["Sign"]).ToArray();
            return SecurityContext.Current.VerifyBufferSign(DataToSign(Attributes.GetLong("OperTypeID"), objectSigns), sign);
        }

        /// <summary>
        /// Проверка подписей объектов операции; результат проверки каждой подписи записывается в ее строку.
        /// </summary>
        public SignCheckResult CheckChildSignatures()
        {
            var result = SignCheckResult.Success;
            foreach (DataRow row in SignRows())
            {
                IObjectType type = ObjectManager.Instance.ObjectTypes.FindByID(GuidHelper.ConvertToLong(row["ObjectTypeID"]));
                if (type == null)
                {
                    log.WarnFormat("CheckChildSignatures: неизвестный тип объекта {0}", row["ObjectTypeID"]);
                    result = SignCheckResult.OtherError;
                    continue;
                }
                var signedObject = (IRuntimeBusinessObject)GetInstance(GuidHelper.GetGuid(row["Object"]), type.Name, GroupAttributes.Standart);
                if (!signedObject.CheckSignature(row, true))
                    result = SignCheckResult.SignInvalid;
            }
            return result;
        }

        private IEnumerable<DataRow> SignRows()
        {
            if (Count < 0)
                LoadGeneric(GroupAttributes.Standart);
            return _Content.Rows.Cast<DataRow>().Where(row => row.RowState != DataRowState.Deleted);
        }
    }
}
