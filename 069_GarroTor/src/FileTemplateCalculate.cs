/*
 * Builds a text from a template by putting a document counter, the date and the time in place of
 * placeholder tokens. GetTemplate calls each helper once and substitutes its string for every
 * occurrence of the matching token. The date and time helpers pick a layout by an integer code,
 * zero-pad each part to two digits and join the parts with one shared delimiter.
 */
using System;

namespace GarroTor
{
    public static class FileTemplateCalculate
    {
        /// <summary>
        /// Returns NumberDoc as text, or resets it to 1 once it has NumberCount or more digits.
        /// With NumberCount 3, 999 gives log10 of about 2.9996 and stays "999", but 1000 gives
        /// exactly 3 and becomes "1".
        /// </summary>
        public static String GetCounter(int NumberDoc, int Step, int NumberCount)
        {
            int Counter = 0;
            Counter = (NumberDoc);

            // Log10 of 0 is negative infinity and of a negative number is NaN, so both fail the
            // test below and are returned unchanged.
            double n = Math.Log10(Counter);
            if (n >= NumberCount) Counter = 1;
            return Counter.ToString();
        }
        /// <summary>
        /// Day 5, month 3, year 2024 and delimiter "." give "05.03.2024" for code 0, "24.03.05" for
        /// code 4 and "03.24" for code 7; any code outside 0 to 7 returns an empty string.
        /// </summary>
        public static string GetDateFormat(DateTime NowDate, int ADateFormat, string Delimiter)
        {
            string curDateFormat = "";
            string day = "";
            string month = "";
            string year_full = "";
            string year_short = "";

            if (Convert.ToInt32(NowDate.Day) < 10) day = "0" + NowDate.Day.ToString(); else day = NowDate.Day.ToString();
            if (Convert.ToInt32(NowDate.Month) < 10) month = "0" + NowDate.Month.ToString(); else month = NowDate.Month.ToString();
            switch (ADateFormat)
            {
                case 0:
                    year_full = NowDate.Year.ToString();
                    curDateFormat = day + Delimiter + month + Delimiter + (year_full);
                    break;
                case 1:
                    string temp1 = NowDate.Year.ToString();
                    // The two-digit year is characters 2 and 3 of the year's text, so 2024 gives
                    // "24".
                    year_full = temp1.Substring(2, 2);
                    curDateFormat = day + Delimiter + month + Delimiter + (year_full);
                    break;
                case 2:
                    curDateFormat = day + Delimiter + (month);
                    break;
                case 3:
                    year_full = NowDate.Year.ToString();
                    curDateFormat = (year_full) + Delimiter + month + Delimiter + (day);
                    break;
                case 4:
                    string temp2 = NowDate.Year.ToString();
                    year_short = temp2.Substring(2, 2);
                    curDateFormat = (year_short) + Delimiter + month + Delimiter + (day);
                    break;
                case 5:
                    string temp3 = NowDate.Year.ToString();
                    year_short = temp3.Substring(2, 2);
                    curDateFormat = (year_short) + Delimiter + (month);
                    break;
                case 6:
                    curDateFormat = month + Delimiter + (day);
                    break;
                case 7:
                    string temp4 = NowDate.Year.ToString();
                    year_short = temp4.Substring(2, 2);
                    curDateFormat = month + Delimiter + (year_short);
                    break;


            }
            return curDateFormat;
        }
        /// <summary>
        /// Code 0 gives hours and minutes, code 1 adds seconds, and any other code returns an empty
        /// string. Hours come from DateTime.Hour, so they run from 00 to 23.
        /// </summary>
        public static string GetTimeFormat(DateTime NowDate, int ATimeFormat, string Delimiter)
        {
            string curTimeFormat = "";
            string hour = "";
            string min = "";
            string sec = "";

            if (Convert.ToInt32(NowDate.Hour) < 10) hour = "0" + NowDate.Hour.ToString(); else hour = NowDate.Hour.ToString();
            if (Convert.ToInt32(NowDate.Minute) < 10) min = "0" + NowDate.Minute.ToString(); else min = NowDate.Minute.ToString();
            if (Convert.ToInt32(NowDate.Second) < 10) sec = "0" + NowDate.Second.ToString(); else sec = NowDate.Second.ToString();
            switch (ATimeFormat)
            {
                case 0:
                    curTimeFormat = hour + Delimiter + (min);
                    break;
                case 1:
                    curTimeFormat = hour + Delimiter + min + Delimiter + (sec);
                    break;
            }
            return curTimeFormat;
        }
        public static string GetTemplate(string ATemplate, int NumberDoc, int Step, int NumberCount, DateTime NowDate, int ADateFormat, int ATimeFormat, string Delimiter)
        {
            string strGetDir = ATemplate;
            string v = "";
            string v1 = "";
            string v2 = "";

            // Replace substitutes every occurrence of a token, and a template without that token
            // passes through unchanged.
            v = strGetDir.Replace("[C]", GetCounter(NumberDoc, Step, NumberCount));
            v1 = v.Replace("[YMD]", GetDateFormat(NowDate, ADateFormat, Delimiter));
            v2 = v1.Replace("[HMS]", GetTimeFormat(NowDate, ATimeFormat, Delimiter));

            return v2;
        }

    }
}
