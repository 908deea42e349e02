/*
 * Static checks for text input: numbers, money, usernames, dates, email addresses, four-character
 * digit codes and delimited lists of numbers or codes. Most checks take an isRequired flag, and a
 * blank value passes only when it is false; the one-argument overloads pass false. The list checks
 * split on commas, colons and semicolons and run the single-item check on each trimmed piece.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Globalization;


namespace FogofDM {
    public static class Validation {
        /// <summary>
        /// Accepts one optional leading minus followed by digits only, so "-12" passes while "1.5",
        /// "+3" and "1 2" fail. char.IsDigit also accepts other Unicode decimal digits.
        /// </summary>
        public static bool IsNumeric(string s, bool isRequired) {
            if (string.IsNullOrWhiteSpace(s) && !isRequired) {
                return true;
            }
            // Reached only for a required blank value, which fails.
            if (string.IsNullOrWhiteSpace(s)) {
                if (isRequired) {
                    return false;
                }
            }
            try {
                if (s.StartsWith("-"))
                    s = s.Substring(1);
                foreach (char c in s) {
                    if (!char.IsDigit(c))
                        return false;
                }
            } catch {
                return false;
            }
            // A lone '-' leaves no digits.
            return s.Length > 0;
        }

        public static bool IsNumeric(string s) {
            return IsNumeric(s, false);
        }

        /// <summary>
        /// Parses with NumberStyles.Currency under en-US, so "$1,234.50", "(5)" and "-3" all pass;
        /// the parsed value is thrown away.
        /// </summary>
        public static bool IsMoney(string s, bool isRequired) {
            if (string.IsNullOrWhiteSpace(s) && !isRequired) {
                return true;
            }
            float val;
            return float.TryParse(s, NumberStyles.Currency, CultureInfo.GetCultureInfo("en-US"), out val);
        }

        public static bool IsMoney(string s) {
            return IsMoney(s, false);
        }

        /// <summary>
        /// Length must be 4 to 24 characters with no space character; tabs and other characters are
        /// not checked.
        /// </summary>
        public static bool IsUsername(string s, bool isRequired) {
            if (string.IsNullOrWhiteSpace(s) && !isRequired) {
                return true;
            }

            return (s.Length > 3 && s.Length < 25 && !s.Contains(" "));

        }

        public static bool IsUsername(string s) {
            return IsUsername(s, false);
        }

        /// <summary>
        /// A blank or whitespace-only string counts as a valid date and has no isRequired option.
        /// Otherwise DateTime.Parse under the current culture decides, so day and month order
        /// follows the machine's culture.
        /// </summary>
        public static bool IsDate(string s) {
            if (s.Trim() == string.Empty) {
                return true;
            }

            try {
                DateTime.Parse(s);
                return true;
            }
            catch (Exception) {
                return false;
            }
        }
        

        public static bool IsEmail(string s, bool isRequired) {
            if (s.Trim() == string.Empty && !isRequired) {
                return true;
            }

            var regex = new Regex(@"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
            if (regex.IsMatch(s)) {
                return true;
            }
            return false;
        }

        public static bool IsEmail(string s) {
            return IsEmail(s, false);
        }


        public static bool IsNumberList(string s, bool isRequired) {
            bool b = true;

            char[] delimiterChars = { ',', ':', ';' };
            // Empty pieces are dropped, so ",,5" checks only "5". isRequired applies to each item,
            // and a required list with no items fails.
            string[] items = s.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
            if (items.Length == 0)
                b = !isRequired;

            // Every item is checked even after one fails; b only ever moves from true to false.
            for (int i = 0; i < items.Length; i++) {
                if (IsNumeric(items[i].Trim(), isRequired) == false) {
                    b = false;
                }
            }
            return b;
        }

        public static bool IsNumberList(string s) {
            return IsNumberList(s, false);
        }


        /// <summary>
        /// Needs exactly four characters, each accepted by Convert.ToInt32 on its own, so "0123"
        /// passes. A letter, sign or space makes the conversion throw, and the catch turns that
        /// into false.
        /// </summary>
        public static bool IsSSN(string s, bool isRequired) {
            if (string.IsNullOrWhiteSpace(s) && !isRequired) {
                return true;
            }

            try {
                if (s.Length != 4)
                    return false;
                foreach (char c in s) {
                    Convert.ToInt32(c.ToString());
                }
            } catch {
                return false;
            }
            return true;
        }

        public static bool IsSSN(string s) {
            return IsSSN(s, false);
        }


        /// <summary>
        /// Checks a list in the format 234,1323,1331,4454,4565,2321 to make sure all of them test to a Social Security Number that is 4 digits exactly long
        /// </summary>
        /// <param name="s"></param>
        /// <param name="isRequired"></param>
        /// <returns></returns>
        public static bool IsSSNList(string s, bool isRequired) {
            // Same splitting and empty-list rule as IsNumberList, with each trimmed item checked
            // by IsSSN, so "1234; 5678" passes and "1234,567" fails.
            bool b = true;

            char[] delimiterChars = { ',', ':', ';' };
            string[] items = s.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
            if (items.Length == 0)
                b = !isRequired;

            for (int i = 0; i < items.Length; i++) {
                if (IsSSN(items[i].Trim(), isRequired) == false) {
                    b = false;
                }
            }
            return b;
        }

        public static bool IsSSNList(string s) {
            return IsSSNList(s, false);
        }


        /// <summary>
        /// Returns true if string has any numbers in it
        /// </summary>
        public static bool HasNumber(string s) {
            // True when any character is a digit, such as "abc1"; a null or blank string gives
            // false.
            if (string.IsNullOrWhiteSpace(s)) {
                return false;
            }
            bool b = false;
            try {
                if (s.StartsWith("-")) {
                    s = s.Substring(1);
                }
                var digits = new string(s.Where(c => char.IsDigit(c)).ToArray());
                if (digits.Length > 0) { b = true; }
            } catch {
                return false;
            }
            return b;
        }

    }
}
