/*
 * Encodes a mail sending type and two flags in one integer ID and decodes them back. The stored
 * field holds the ID minus one, masked to four bits: the low two bits pick a MailSendingTypes
 * value, bit 2 marks reporting to the responsible executive and bit 3 marks a common task.
 * Instance properties edit those bits in place and SendTypeID rebuilds the ID, while the static
 * Get/Check methods decode an ID without building a value.
 */
using TalbeVia.Common.Interfaces.CommonTypes;

namespace TalbeVia.CommonTypes.Utils
{
    public struct SendTypeBuilder
    {
        #region Fields and const

        private const int SendTypeMask = 0x00000003;
        private const int IsCommonTaskFlag = 0x00000008;
        private const int ReportToExecFlag = 0x00000004;
        private const int ValidBitsMask = 0x0000000F;
        /// <summary>
        /// Holds SendTypeID minus one; a default struct holds 0, so it reads as ID 1.
        /// </summary>
        private int shiftedSendType;

        #endregion

        #region Constructors

        public SendTypeBuilder(int sendTypeID)
        {
            // int.MinValue stands for no value; like any ID of zero or below, it ends as stored 0,
            // that is, ID 1.
            if (sendTypeID == int.MinValue) //NoValue
                sendTypeID = 0;

            shiftedSendType = PrepareSendTypeID(sendTypeID);
        }

        #endregion

        public int SendTypeID
        {
            get { return shiftedSendType + 1; }
        }

        public MailSendingTypes SendType
        {
            // Maps the low bits 0..3 to enum values 1..4 by adding one.
            get { return (MailSendingTypes)((shiftedSendType & SendTypeMask) + 1); }
            // -(SendTypeMask + 1) is -4, all ones except bits 0 and 1, so the flags survive; the
            // value minus one is then masked into those two bits.
            set
            {
                //Обнуляем младщие биты
                shiftedSendType &= -(SendTypeMask + 1);
                //Записываем значение
                shiftedSendType |= (((int)value - 1) & SendTypeMask);
            }
        }

        public bool IsChain
        {
            get
            {
                var type = SendType;
                return (type == MailSendingTypes.ChainWithExecutive
                    || type == MailSendingTypes.Chain);
            }
            // Swaps fan and chain while keeping the executive choice; a type already in the wanted
            // form is left unchanged.
            set
            {
                var type = SendType;
                if (value)
                {
                    switch (type)
                    {
                        case MailSendingTypes.Fan:
                            SendType = MailSendingTypes.Chain;
                            break;
                        case MailSendingTypes.FanWithExecutive:
                            SendType = MailSendingTypes.ChainWithExecutive;
                            break;
                    }
                }
                else
                    switch (type)
                    {
                        case MailSendingTypes.Chain:
                            SendType = MailSendingTypes.Fan;
                            break;
                        case MailSendingTypes.ChainWithExecutive:
                            SendType = MailSendingTypes.FanWithExecutive;
                            break;
                    }
            }
        }

        public bool HasResponsibleExecutive
        {
            get
            {
                var type = SendType;
                return (type == MailSendingTypes.ChainWithExecutive
                    || type == MailSendingTypes.FanWithExecutive);
            }
            // Adds or drops the executive while keeping chain or fan, e.g. Fan with true becomes
            // FanWithExecutive.
            set
            {
                var type = SendType;
                if (value)
                {
                    switch (type)
                    {
                        case MailSendingTypes.Chain:
                            SendType = MailSendingTypes.ChainWithExecutive;
                            break;
                        case MailSendingTypes.Fan:
                            SendType = MailSendingTypes.FanWithExecutive;
                            break;
                    }
                }
                else
                    switch (type)
                    {
                        case MailSendingTypes.ChainWithExecutive:
                            SendType = MailSendingTypes.Chain;
                            break;
                        case MailSendingTypes.FanWithExecutive:
                            SendType = MailSendingTypes.Fan;
                            break;
                    }
            }
        }

        public bool IsCommonTask
        {
            get { return ((shiftedSendType & IsCommonTaskFlag) == IsCommonTaskFlag); }
            // Sets or clears bit 3 only; the send type and the report bit are untouched.
            set
            {
                if (value)
                    shiftedSendType |= IsCommonTaskFlag;
                else
                    shiftedSendType &= ~IsCommonTaskFlag;
            }
        }

        public bool ReportToResposibleExecutive
        {
            get
            {
                bool res =
                    ((shiftedSendType & ReportToExecFlag) == ReportToExecFlag);
                return res;
            }
            set
            {
                if (value)
                    shiftedSendType |= ReportToExecFlag;
                else
                    shiftedSendType &= ~ReportToExecFlag;
            }
        }


        /// <summary>
        /// Decodes without an instance; e.g. ID 6 gives stored 5 (binary 0101), so the low bits are
        /// 1 and the result is (MailSendingTypes)2, and CheckReportToResposibleExecutive(6) is
        /// true.
        /// </summary>
        public static MailSendingTypes GetSendType(int sendTypeID)
        {
            return (MailSendingTypes)((PrepareSendTypeID(sendTypeID) & SendTypeMask) + 1);
        }

        public static bool CheckIsCommonTask(int sendTypeID)
        {
            return ((PrepareSendTypeID(sendTypeID) & IsCommonTaskFlag) == IsCommonTaskFlag);
        }

        public static bool CheckReportToResposibleExecutive(int sendTypeID)
        {
            return ((PrepareSendTypeID(sendTypeID) & ReportToExecFlag) == ReportToExecFlag);
        }

        private static int PrepareSendTypeID(int sendTypeID)
        {
            // Zero and negative IDs decode as stored 0; positive IDs keep only four bits after
            // subtracting one, so ID 20 becomes 19 & 15 = 3 and reads back as SendTypeID 4.
            if (sendTypeID <= 0)
                return 0;
            return (sendTypeID - 1) & (ValidBitsMask);
        }


        /// <summary>
        /// Uses the stored bits directly, matching Equals, which also compares only those bits.
        /// </summary>
        public override int GetHashCode()
        {
            return shiftedSendType;
        }

        public override bool Equals(object obj)
        {
            return (obj is SendTypeBuilder) && (((SendTypeBuilder)obj).shiftedSendType == shiftedSendType);
        }

        /// <summary>
        /// Prints the rebuilt ID, so new SendTypeBuilder(20) prints 4.
        /// </summary>
        public override string ToString()
        {
            return SendTypeID.ToString();
        }
    }
}
