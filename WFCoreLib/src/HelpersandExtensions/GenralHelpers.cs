using System;
using System.Globalization;
using WFCoreLib.DataModels.Workflow;
using System.Net;
using System.Net.Http;

namespace WFCoreLib.HelpersandExtensions
{
    /// <summary>
    /// Stateless helpers that check and convert form input, plus building the HTTP client used for
    /// server calls.
    /// </summary>
    public static class GenralHelpers
    {
        #region Base Validators - Public

        /// <summary>
        /// Checks tp see if the string is a boolean value
        /// Value not required
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsBoolean(string value)
        {
            var retVal = false;
            bool temp;
            if (bool.TryParse(value, out temp))
            {
                retVal = true;
            }
            return retVal;
        }



        /// <summary>
        /// Check if value is convertible to decimal.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsDecimal(string value)
        {


            // The parse order is current culture, then invariant, then en-US. A value is accepted
            // if any one of them reads it. Each failed attempt costs a caught exception.
            try { decimal.Parse(value); }
            catch (Exception)
            {
                // Invariant culture reads "1234.5" with a dot decimal when the current culture
                // expects a comma.
                try { decimal.Parse(value, CultureInfo.InvariantCulture); }
                catch (Exception)
                {
                    try { decimal.Parse(value, new CultureInfo("en-US")); }
                    catch (Exception) { return false; }
                }
            }
            return true;
        }


        /// <summary>
        /// Converts value to decimal.
        /// Throws an exception if conversion couldn't be done.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static decimal ConvertToDecimal(string value)
        {

            // This must keep the same culture order as IsDecimal, so a value that passed the check
            // converts to the same number here.
            try { return decimal.Parse(value); }
            catch (Exception)
            {
                try { return decimal.Parse(value, CultureInfo.InvariantCulture); }
                catch (Exception)
                {
                    try { return decimal.Parse(value, new CultureInfo("en-US")); }
                    catch (Exception) { throw new Exception("String could not be converted to decimal."); }
                }
            }
        }


        /// <summary>
        /// Check if value is convertible to double.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsDouble(string value)
        {


            // The order matches IsDecimal. With double.Parse's default styles, strings such as
            // "1e3" (1000) are also accepted.
            try { double.Parse(value); }
            catch (Exception)
            {
                try { double.Parse(value, CultureInfo.InvariantCulture); }
                catch (Exception)
                {
                    try { double.Parse(value, new CultureInfo("en-US")); }
                    catch (Exception) { return false; }
                }
            }
            return true;
        }


        /// <summary>
        /// Converts value to double.
        /// Throws an exception if conversion couldn't be done.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static double ConvertToDouble(string value)
        {

            // This keeps the same culture order as IsDouble, so a checked value converts
            // consistently.
            try { return double.Parse(value); }
            catch (Exception)
            {
                try { return double.Parse(value, CultureInfo.InvariantCulture); }
                catch (Exception)
                {
                    try { return double.Parse(value, new CultureInfo("en-US")); }
                    catch (Exception) { throw new Exception("String could not be converted to double."); }
                }
            }
        }


        /// <summary>
        /// Checks to see if the string is an integer value.
        /// Value not required
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsInteger(string value)
        {
            var retVal = false;
            int temp;
            // TryParse uses the current culture and never throws. Null, empty, or values outside
            // Int32 range such as "3000000000" give false.
            if (int.TryParse(value, out temp))
            {
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Checks to see if the integer value satifies the string length request
        /// Value not required
        /// </summary>
        /// <param name="MinValue"></param>
        /// <param name="StrValue"></param>
        /// <returns></returns>
        public static bool DoMinValidation(string MinValue, string StrValue)
        {
            // An empty or non-integer MinValue means no rule, so the result is true. Otherwise the
            // text length must be at least the minimum: MinValue "3" accepts "abc" and rejects
            // "ab". StrValue must not be null once a rule applies.
            return string.IsNullOrEmpty(MinValue) || !IsInteger(MinValue) || Convert.ToInt32(MinValue) <= StrValue.Length;
        }

        /// <summary>
        ///  Checks the integert value to verify if it does not exceed the required string length
        /// </summary>
        /// <param name="MaxValue"></param>
        /// <param name="StrValue"></param>
        /// <returns></returns>
        public static bool DoMaxValidation(string MaxValue, string StrValue)
        {
            // An empty or non-integer MaxValue means no limit. Otherwise length must not exceed
            // it: MaxValue "5" accepts "abcde" and rejects "abcdef".
            return string.IsNullOrEmpty(MaxValue) || !IsInteger(MaxValue) || Convert.ToInt32(MaxValue) >= StrValue.Length;
        }


        /// <summary>
        /// Check if value is convertible to DateTime.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsDateTime(string value)
        {
            // The culture fallback order matches the numeric checks. The first culture that
            // succeeds decides how an ambiguous date such as "03/04/2020" is read.
            try { DateTime.Parse(value); }
            catch (Exception)
            {
                try { DateTime.Parse(value, CultureInfo.InvariantCulture); }
                catch (Exception)
                {
                    try { DateTime.Parse(value, new CultureInfo("en-US")); }
                    catch (Exception) { return false; }
                }
            }
            return true;
        }


        /// <summary>
        /// Converts value to DateTime.
        /// Throws an exception if conversion couldn't be done.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static DateTime ConvertToDateTime(string value)
        {
            // This keeps the same order as IsDateTime, so a date that passed the check converts to
            // the same value.
            try { return DateTime.Parse(value); }
            catch (Exception)
            {
                try { return DateTime.Parse(value, CultureInfo.InvariantCulture); }
                catch (Exception)
                {
                    try { return DateTime.Parse(value, new CultureInfo("en-US")); }
                    catch (Exception) { throw new Exception("Parameter value cannot be converted to DateTime."); }
                }
            }
        }

        /// <summary>
        /// Compares the from date against the to date to check if the from date does not exceed the to date
        /// Returns false if from date exceeds to date
        /// </summary>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <returns></returns>
        public static bool ValidateFromDateB4EndDate(DateTime fromDate, DateTime toDate)
        {
            try
            {
                // The comparison is strict, so equal dates return false.
                return fromDate < toDate;
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// Compares the from date against the to date to check if the from date does not exceed the to date
        /// Returns false if from date exceeds to date
        /// </summary>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <returns></returns>
        public static bool ValidateFromDateB4EndDate(string fromDate, string toDate)
        {
            try
            {
                // Unparsable input gives false rather than an exception, so callers cannot tell a
                // bad date from a reversed range.
                if (IsDateTime(fromDate) && IsDateTime(toDate))
                {
                    var b4 = ConvertToDateTime(fromDate);

                    var aftr = ConvertToDateTime(toDate);

                    // The comparison is strict, so a range that starts and ends at the same
                    // instant is rejected.
                    return b4 < aftr;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// Checks to if the date exceeds the min date found after calculation
        /// Value not required
        /// </summary>
        /// <param name="MinValue"></param>
        /// <param name="StrValue"></param>
        /// <returns></returns>
        public static bool DoMinDateCalcValidation(string MinValue, string StrValue)
        {
            // An empty MinValue means no lower bound, and the method returns true whatever
            // StrValue holds.
            if (!string.IsNullOrEmpty(MinValue))
            {
                DateTime valueDate;
                // Once a rule applies, an unparsable StrValue fails validation.
                if (DateTime.TryParse(StrValue, out valueDate))
                {
                    // The "today" keyword is case-insensitive. "[today]" and "today" are stripped,
                    // leaving only the offset expression, for example "today.AddDays(-7)" becomes
                    // ".adddays(-7)".
                    if (MinValue.ToLower().Contains("today"))
                    {
                        var operatar = MinValue.ToLower().Replace("[today]", "").Replace("today", "").Trim();
                        if (string.IsNullOrEmpty(operatar))
                        {
                            // A bare "today" means the value must fall on or after the current
                            // local date. The time of day is ignored by comparing the dates alone.
                            if (valueDate.Date < DateTime.Now.Date)
                                return false;
                        }
                        else if (operatar.ToLower().Contains(".adddays("))
                        {
                            int timetoadd;
                            // For ".adddays(-7)" the number is -7. The value must be later than
                            // now minus 7 days, with time of day included.
                            if (int.TryParse(
                                operatar.Replace(".adddays(", "").Replace(")", "").Trim(),
                                out timetoadd))
                            {
                                return valueDate > DateTime.Now.AddDays(timetoadd);
                            }
                            // If the offset cannot be read as an integer, the value fails. Any
                            // other text after "today" falls through and the value passes.
                            return false;
                        }
                    }
                    else
                    {
                        DateTime minDate;
                        if (DateTime.TryParse(MinValue, out minDate))
                        {
                            // A fixed-date bound is strict, so a value equal to MinValue fails.
                            return (valueDate > minDate);
                        }
                        return false;
                    }
                }
                else { return false; }
            }
            return true;
        }

        /// <summary>
        /// Check if date exceeds the max value found after the date calculation
        /// Value not required
        /// </summary>
        /// <param name="MaxValue"></param>
        /// <param name="StrValue"></param>
        /// <returns></returns>
        public static bool DoMaxDateCalcValidation(string MaxValue, string StrValue)
        {
            // An empty MaxValue means no upper bound. This mirrors DoMinDateCalcValidation with
            // the comparisons reversed.
            if (!string.IsNullOrEmpty(MaxValue))
            {
                DateTime valueDate;
                if (DateTime.TryParse(StrValue, out valueDate))
                {
                    if (MaxValue.ToLower().Contains("today"))
                    {
                        var operatar = MaxValue.ToLower().Replace("[today]", "").Replace("today", "").Trim();
                        if (string.IsNullOrEmpty(operatar))
                        {
                            // A bare "today" requires the value to fall on or before the current
                            // local date.
                            if (valueDate.Date > DateTime.Now.Date)
                                return false;
                        }
                        else if (operatar.ToLower().Contains(".adddays("))
                        {
                            int timetoadd;
                            if (int.TryParse(
                                operatar.Replace(".adddays(", "").Replace(")", "").Trim(),
                                out timetoadd))
                            {
                                // For "today.adddays(30)" the value must be earlier than now plus
                                // 30 days, with the time of now included.
                                return valueDate < DateTime.Now.AddDays(timetoadd);
                            }
                            // If the offset is unreadable, the value fails. Other text after
                            // "today" falls through and the value passes.
                            return false;
                        }
                    }
                    else
                    {
                        DateTime maxDate;
                        if (DateTime.TryParse(MaxValue, out maxDate))
                        {
                            // A fixed-date bound is strict, so a value equal to MaxValue fails.
                            return (valueDate < maxDate);
                        }
                        return false;
                    }
                }
                else { return false; }
            }
            return true;
        }


        /// <summary>
        /// Check if dates overlap by seeing if the value dates fall in the compare dates
        /// </summary>
        /// <param name="fromDate">Value from date</param>
        /// <param name="toDate">Value to date</param>
        /// <param name="fromCompareDate">Compare to value from date</param>
        /// <param name="toCompareDate">Compare to value to date</param>
        /// <returns></returns>
        public static bool DoesDatesOverlap(string fromDate, string toDate, string fromCompareDate, string toCompareDate)
        {
            // Missing input throws here rather than returning false, so callers must catch.
            if (string.IsNullOrEmpty(fromDate) || string.IsNullOrEmpty(toDate) ||
                string.IsNullOrEmpty(fromCompareDate) || string.IsNullOrEmpty(toCompareDate))

                throw new Exception("Not all parameters contained values.");

            if (IsDateTime(fromDate) && IsDateTime(toDate) && IsDateTime(fromCompareDate) && IsDateTime(toCompareDate))
            {
                DateTime fromDateo;
                DateTime toDateo;
                DateTime fromCompareDateo;
                DateTime toCompareDateo;

                // All four dates are parsed under one culture at a time, so a mixed set falls
                // through to the next culture as a whole.
                try
                {
                    fromDateo = DateTime.Parse(fromDate);
                    toDateo = DateTime.Parse(toDate);
                    fromCompareDateo = DateTime.Parse(fromCompareDate);
                    toCompareDateo = DateTime.Parse(toCompareDate);
                }
                catch (Exception)
                {
                    try
                    {
                        fromDateo = DateTime.Parse(fromDate, CultureInfo.InvariantCulture);
                        toDateo = DateTime.Parse(toDate, CultureInfo.InvariantCulture);
                        fromCompareDateo = DateTime.Parse(fromCompareDate, CultureInfo.InvariantCulture);
                        toCompareDateo = DateTime.Parse(toCompareDate, CultureInfo.InvariantCulture);

                    }
                    catch (Exception)
                    {
                        try
                        {
                            fromDateo = DateTime.Parse(fromDate, new CultureInfo("en-US"));
                            toDateo = DateTime.Parse(toDate, new CultureInfo("en-US"));
                            fromCompareDateo = DateTime.Parse(fromCompareDate, new CultureInfo("en-US"));
                            toCompareDateo = DateTime.Parse(toCompareDate, new CultureInfo("en-US"));
                        }
                        catch (Exception) { throw new Exception("Dates could not be parsed to datetime objects."); }
                    }
                }
                // Reversed ranges throw instead of returning a result.
                if (fromDateo > toDateo) throw new Exception("From Date is later than to date.");
                if (fromCompareDateo > toCompareDateo) throw new Exception("Comparison From Date is later than to date.");

                //Check 1 - if from date is bigger than compare date and less than compare to date and to date is greater
                //          than compare to date
                if ((fromDateo >= fromCompareDateo && toDateo <= toCompareDateo) ||
                    (fromDateo <= fromCompareDateo && toDateo >= toCompareDateo) ||
                    (fromDateo <= fromCompareDateo && toDateo >= fromCompareDateo) ||
                    (fromDateo <= toCompareDateo && toDateo >= toCompareDateo))
                {
                    // The result is inverted compared with the name: false means the periods
                    // overlap, and true means they are disjoint.
                    return false;
                }
            }
            else
                throw new Exception("All parameters cannot be casted to dates.");

            return true;
        }

        /// <summary>
        /// Check if dates overlap by seeing if the value dates fall in the compare dates
        /// </summary>
        /// <param name="fromDate">Value from date</param>
        /// <param name="toDate">Value to date</param>
        /// <param name="fromCompareDate">Compare to value from date</param>
        /// <param name="toCompareDate">Compare to value to date</param>
        /// <returns></returns>
        public static bool DoesDatesOverlap(DateTime fromDate, DateTime toDate, DateTime fromCompareDate, DateTime toCompareDate)
        {
            // Same rules as the string overload: a reversed range throws, and a shared endpoint
            // counts as overlap.
            if (fromDate > toDate) throw new Exception("From Date is later than to date.");
            if (fromCompareDate > toCompareDate) throw new Exception("Comparison From Date is later than to date.");

            //Check 1 - if from date is bigger than compare date and less than compare to date and to date is greater
            //          than compare to date
            if ((fromDate >= fromCompareDate && toDate <= toCompareDate) ||
                (fromDate <= fromCompareDate && toDate >= toCompareDate) ||
                (fromDate <= fromCompareDate && toDate >= fromCompareDate) ||
                (fromDate <= toCompareDate && toDate >= toCompareDate))
            {
                // False means overlap. For example, 1–3 against 4–6 returns true, and 1–4 against
                // 4–6 returns false.
                return false;
            }

            return true;
        }

        #endregion

        #region Base Validators - Internal

        /// <summary>
        /// This method will load a http client upfront to help with reusability of the code.
        /// </summary>
        /// <param name="creds"></param>
        /// <returns></returns>
        public static HttpClient LoadWFHttpClient(brivoNorUserCredentials creds)
        {
            HttpClient client;
            if (creds.username.Contains("\\"))
            {
                var cr = new NetworkCredential(creds.username, creds.password);
                // A new handler and client are built per call, and the caller owns disposal.
                client = new HttpClient(new HttpClientHandler { Credentials = cr });
            }
            else
                client = new HttpClient();
            return client;
        }
        #endregion
    }
}
