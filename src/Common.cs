using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Drawing;
using System.Windows.Forms;
using System.Web;
using System.Text.RegularExpressions;
using System.IO;
using System.Globalization;


namespace FogofDM {
    /// <summary>
    /// Stateless helpers. Unless a method says otherwise, a null argument throws when the method
    /// first uses it.
    /// </summary>
    public static class Common {
        #region Enumerations
        public enum ImageFormatEnum {
            Bmp,
            Jpeg,
            Gif,
            Tiff,
            Png,
            Unknown
        }

        #endregion

        public static bool IsDebug() {
            return IsDebug(false);
        }

        /// <summary>
        /// With DetectUsingComputerName, this is also true without a debugger on any machine whose
        /// name contains "dev" in any letter case.
        /// </summary>
        public static bool IsDebug(bool DetectUsingComputerName) {
            bool result = false;

            /* Popular Way */
            if (System.Diagnostics.Debugger.IsAttached) {
                result = true;
            }

            /* If the computer's name has the word "DEV" we assume it's in the IDE code */
            if (DetectUsingComputerName && result == false && System.Environment.MachineName.ToLower().Contains("dev")) {
                result = true;
            }
            return result;
        }


        
        /// <summary>
        /// Keeps the aspect ratio by taking the smaller of the two scales, so the result fits
        /// inside maxSize. For example, 800x600 into 400x400 gives 0.5 and 0.667, so the result is
        /// 400x300. Smaller sizes are scaled up, and fractions are truncated.
        /// </summary>
        public static Size ScaleSize(Size size, Size maxSize) {
            double widthScale = (maxSize.Width / (double)size.Width);
            double heightScale = (maxSize.Height / (double)size.Height);
            double unifiedScaling = Math.Min(widthScale, heightScale);

            int newWidth = (int)(size.Width * unifiedScaling);
            int newHeight = (int)(size.Height * unifiedScaling);
            return new Size(newWidth, newHeight);
        }

        public static void RotateImage(System.Drawing.Image img, string savefilename, System.Drawing.Imaging.ImageFormat imageformat) {
            // This rotates the caller's image in place, so the caller's image stays rotated after
            // the method returns.
            img.RotateFlip(RotateFlipType.Rotate90FlipNone); //Rotate the image by 90 degrees

            System.Drawing.Imaging.ImageCodecInfo myImageCodecInfo;
            System.Drawing.Imaging.Encoder myEncoder;
            System.Drawing.Imaging.EncoderParameter myEncoderParameter;
            System.Drawing.Imaging.EncoderParameters myEncoderParameters;

            // Get an ImageCodecInfo object that represents the JPEG codec.
            myImageCodecInfo = GetEncoder(System.Drawing.Imaging.ImageFormat.Jpeg);

            // Create an Encoder object based on the GUID

            // for the Quality parameter category.
            myEncoder = System.Drawing.Imaging.Encoder.Quality;

            // Create an EncoderParameters object.
            // An EncoderParameters object has an array of EncoderParameter
            // objects. In this case, there is only one
            // EncoderParameter object in the array.
            myEncoderParameters = new System.Drawing.Imaging.EncoderParameters(1);

            // Save the bitmap as a JPEG file with quality level 90.
            myEncoderParameter = new System.Drawing.Imaging.EncoderParameter(myEncoder, 90L);
            myEncoderParameters.Param[0] = myEncoderParameter;

            // Only JPEG output gets the quality-90 encoder parameters. Any other format is saved
            // in that format without encoder parameters.
            if (imageformat == System.Drawing.Imaging.ImageFormat.Jpeg) {
                img.Save(savefilename, myImageCodecInfo, myEncoderParameters);
            } else {
                img.Save(savefilename, imageformat);
            }
        }

        /// <summary>
        /// Returns null when no codec's FormatID matches the format's Guid.
        /// </summary>
        private static System.Drawing.Imaging.ImageCodecInfo GetEncoder(System.Drawing.Imaging.ImageFormat format) {
            System.Drawing.Imaging.ImageCodecInfo[] codecs = System.Drawing.Imaging.ImageCodecInfo.GetImageDecoders();

            foreach (System.Drawing.Imaging.ImageCodecInfo codec in codecs) {
                if (codec.FormatID == format.Guid) {
                    return codec;
                }
            }
            return null;
        }




        /// <summary>
        /// Searches a string and counts the occurrences of another string
        /// </summary>
        /// <param name="text" type="string">
        /// <para>
        /// The whole string to be seached through
        /// </para>
        /// </param>
        /// <param name="pattern" type="string">
        /// <para>
        /// The string to be counted
        /// </para>
        /// </param>
        /// <returns></returns>
        public static int CountStringOccurrences(string text, string pattern) {
            // An empty pattern makes IndexOf return the same index forever, so it is answered with
            // 0 before the loop.
            if (string.IsNullOrEmpty(pattern)) {
                return 0;
            }
            // Loop through all instances of the string 'text'.
            int count = 0;
            int i = 0;
            while ((i = text.IndexOf(pattern, i)) != -1) {
                // The search resumes past the whole match, so matches never overlap: "aaaa" with
                // "aa" counts 2.
                i += pattern.Length;
                count += 1;
            }
            return count;
        }

        /// <summary>
        ///  Split a string and leave and seperators in list.
        /// </summary>
        /// <param name="searchStr">String to split. </param>
        /// <param name="separators">Array of separator string.</param>
        /// <returns>
        ///  Return result string array.
        /// </returns>
        public static List<string> SplitAndKeep(string searchStr, string[] separators) {
            // Example: "a+b" with {"+"} gives ["a","+","b"]. A separator at the start, or two in a
            // row, adds an empty string before it.
            List<string> arrResult = new List<string>();
            int searchStrLength = searchStr.Length;
            int lastPoint = 0;
            for (int index = 0; index < searchStrLength; index++) {
                // Separators are tried in array order and the first match wins. List longer ones
                // before their prefixes, e.g. "<=" before "<". Each separator must be non-empty,
                // because its first character is read.
                for (int sepIndex = 0; sepIndex < separators.Length; sepIndex++) {
                    string separator = separators[sepIndex];
                    int separatorLength = separator.Length;
                    if (searchStr[index] == separator[0] && separatorLength <= searchStrLength - index) {
                        // A one-character separator has already matched on its first character, so
                        // the ordinal compare is skipped.
                        if (separatorLength == 1 || String.CompareOrdinal(searchStr, index, separator, 0, separatorLength) == 0) {
                            // Found separator

                            // Add string before the separator.
                            arrResult.Add(searchStr.Substring(lastPoint, index - lastPoint));
                            // Add separator.
                            arrResult.Add(separators[sepIndex]);
                            // Move the index.
                            index += separatorLength - 1;
                            lastPoint = index + 1;
                            // Break the separator searching loop ,because we already find one separator in this position.
                            break;
                        }
                    }
                }
            }

            if (lastPoint != searchStrLength) {
                arrResult.Add(searchStr.Substring(lastPoint));
            }

            return arrResult;
        }


        public static string ReplaceSpecialCharactersWithWildCard(string s) {
            // Each run of characters other than letters, digits, '_' and '.' becomes one '%'. For
            // example, "O'Brien Co" becomes "O%Brien%Co".
            return Regex.Replace(s, "[^a-zA-Z0-9_.]+", "%", RegexOptions.Compiled);
        }

        /// <summary>
        ///  Replace multiple spaces with a single space.  Can be used to clean up text that came from usercontrol like rich text box
        /// </summary>
        public static string TrimSpacesBetweenString(string s) {
            // An empty separator array splits on any whitespace. Tabs and newlines also collapse,
            // and leading and trailing whitespace is dropped: "  a \t\n b " becomes "a b".
            return string.Join(" ", s.Split(new char[0], StringSplitOptions.RemoveEmptyEntries).Select(w => w.Trim()));
        }


        /// <summary>
        ///  Strips out the HTML link, italic, bold, etc tags from a string and replaces with blank
        /// </summary>
        public static string StripHTMLTags(string s) {
            // The "$" branch also removes an unclosed tag at the end. What remains is
            // HTML-encoded, so "<b>x & y</b>" becomes "x &amp; y".
            return HttpUtility.HtmlEncode(Regex.Replace(s, @"<[^>]*(>|$)", string.Empty));
        }

        /// <summary>
        /// max is exclusive, and min greater than max makes Random.Next throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static int RandomGetInt(int min, int max) {
            var rng = new RNGCryptoServiceProvider();
            var r = new byte[4];
            rng.GetBytes(r);
            var rand = new Random(BitConverter.ToInt32(r, 0));
            return rand.Next(min, max);
        }


        /// <summary>
        ///  Strips out all invalid characters in the file name... need to call this before Saving any file to your hard drive.
        /// </summary>
        public static string MakeValidFileName(string name) {
            string invalidChars = System.Text.RegularExpressions.Regex.Escape(new string(System.IO.Path.GetInvalidFileNameChars()));
            // The first branch turns trailing dots, with any invalid characters just before them,
            // into one "_". The second turns each run of invalid characters into "_". For example,
            // "a:b." becomes "a_b_".
            string invalidRegStr = string.Format(@"([{0}]*\.+$)|([{0}]+)", invalidChars);

            name = System.Text.RegularExpressions.Regex.Replace(name, invalidRegStr, "_");
            name = name.Replace("%", "");
            return name;
        }

        public static string CalculateMD5Hash(string input) {
            // step 1, calculate MD5 hash from input
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            // With ASCII encoding every non-ASCII character becomes '?', so inputs that differ
            // only in those characters hash the same.
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            // step 2, convert byte array to hex string
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++) {
                // The result is always 32 uppercase hex characters.
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString();
        }



        /// <summary>
        ///  Creates a Random 8 Digit String of numbers only.
        /// </summary>
        public static string Create8DigitString() {
            var random = new Random();
            StringBuilder builder = new StringBuilder();
            // Digits are appended one at a time so that leading zeros survive. The result is
            // always exactly 8 characters.
            while (builder.Length < 8) {
                builder.Append(random.Next(10).ToString());
            }
            return builder.ToString();
        }

        public static string CalculateCliendIdHash(string username) {
            // Takes the first 15 of the 32 hex characters and lowercases them.
            return Common.CalculateMD5Hash(username).Substring(0, 15).ToLower();
        }

        public static string UIN_ExtractLast4Digits(string ssn) {
            // Null, blank, or shorter than 4 characters is returned unchanged.
            if (string.IsNullOrWhiteSpace(ssn))
                return ssn;
            if (ssn.Length < 4)
                return ssn;

            // The parsed value is discarded. The call only makes non-numeric input throw
            // FormatException, and input beyond the long range throw OverflowException.
            Convert.ToInt64(ssn);
            // For example, "123456789" gives "6789".
            return ssn.Substring(ssn.Length - 4, 4);
        }


        public static string CleanStringOfNonDigits(string s) {
            if (string.IsNullOrEmpty(s)) {
                return s;
            }

            // \d also matches non-Latin Unicode digits, so they are kept. For example, "(555)
            // 123-4567" gives "5551234567".
            var r = new System.Text.RegularExpressions.Regex(@"[^\d]+");

            return r.Replace(s, "");
        }


        public static NumberFormatInfo NumberFormatCurrency() {
            // useUserOverride false ignores the machine's regional overrides. Each call gets a new
            // writable copy, so the changes below stay local.
            NumberFormatInfo numberInfo = new CultureInfo("en-US", false).NumberFormat;
            // With zero currency decimals, 1234.56 formatted with "C" shows as "$1,235".
            numberInfo.CurrencyDecimalDigits = 0;
            numberInfo.PercentDecimalDigits = 2;
            numberInfo.CurrencyNegativePattern = 1;
            return numberInfo;
        }

        public static Dictionary<string, string> MemoryUsage() {
            var proc = System.Diagnostics.Process.GetCurrentProcess();
            Dictionary<string, string> d = new Dictionary<string, string>();

            // GetTotalMemory(true) forces a full collection before measuring, which makes this
            // call slower.
            d.Add("System_GC_GetTotalMemory", FileSizeSuffix(System.GC.GetTotalMemory(true)));
            d.Add("WorkingSet64", FileSizeSuffix(proc.WorkingSet64));
            d.Add("VirtualMemorySize64", FileSizeSuffix(proc.VirtualMemorySize64));
            d.Add("UserProcessorTime", proc.UserProcessorTime.ToString());
            d.Add("TotalProcessorTime", proc.TotalProcessorTime.ToString());
            d.Add("PrivateMemorySize64", FileSizeSuffix(proc.PrivateMemorySize64));
            d.Add("PagedMemorySize64", FileSizeSuffix(proc.PagedMemorySize64));
            d.Add("PagedSystemMemorySize64", FileSizeSuffix(proc.PagedSystemMemorySize64));
            d.Add("PeakPagedMemorySize64", FileSizeSuffix(proc.PeakPagedMemorySize64));
            d.Add("PeakVirtualMemorySize64", FileSizeSuffix(proc.PeakVirtualMemorySize64));
            d.Add("PeakWorkingSet64", FileSizeSuffix(proc.PeakWorkingSet64));


            return d;
        }

        /// <summary>
        /// Max value is long.MaxValue = 9,223,372,036,854,775,807 or 9.2 exabytes
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string FileSizeSuffix(long value) {

            string[] suffix = { "bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };  //Longs run out around EB

            // long.MinValue has no positive counterpart, so it is reported as long.MaxValue.
            if (value < 0) { return "-" + FileSizeSuffix(value == long.MinValue ? long.MaxValue : -value); }
            if (value == 0) { return "0.0 bytes"; }

            // Example: 1536 gives log base 1024 of 1.06, so mag is 1 and 1536 / 1024 prints "1.5
            // KB". A long never goes beyond EB, so ZB and YB are never reached.
            int mag = (int)Math.Log(value, 1024);
            decimal adjustedSize = (decimal)value / (1L << (mag * 10));
            return string.Format("{0:n1} {1}", adjustedSize, suffix[mag]);
        }




        /// <summary>
        /// Take some object and return the number of bytes it takes up
        /// </summary>
        public static long GetObjectSize(object TestObject) {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            try {
                string output = Newtonsoft.Json.JsonConvert.SerializeObject(TestObject);
                byte[] outputBytes = Encoding.UTF8.GetBytes(output);
                ms.Write(outputBytes, 0, outputBytes.Length);
            } catch (Exception) {
                // A failed serialization is passed on, so 0 never stands for an object that could
                // not be measured.
                if (System.Diagnostics.Debugger.IsAttached)
                    System.Diagnostics.Debugger.Break();
                throw;
            }
            return ms.ToArray().Length;
        }

        public static string DeleteLinesFromString(string s, int linesToRemove) {
            // The count limit keeps the text after the removed lines unsplit. The result is null
            // when there are fewer pieces than linesToRemove plus one.
            return s.Split(new[] { System.Environment.NewLine }, linesToRemove + 1, StringSplitOptions.None).Skip(linesToRemove).FirstOrDefault();
        }


        /// <summary>
        /// Header names are written raw. Values are always quoted, with inner quotes doubled, and
        /// DBNull becomes an empty field.
        /// </summary>
        public static string DataTableToCSV(System.Data.DataTable table, string delimiter, bool includeHeader) {
            var result = new StringBuilder();
            if (includeHeader) {
                foreach (System.Data.DataColumn column in table.Columns) {
                    result.Append(column.ColumnName);
                    result.Append(delimiter);
                }
                // Dropping one character assumes a one-character delimiter and at least one
                // column. With no columns, the Length-- here throws.
                result.Length--;
                result.Append(System.Environment.NewLine);
            }

            foreach (System.Data.DataRow row in table.Rows) {
                object[] itemArray = row.ItemArray;
                for (int i = 0; i < itemArray.Length; i++) {
                    object item = itemArray[i];
                    if (item is DBNull) {
                        result.Append(delimiter);
                    } else {
                        string tVal = item.ToString();

                        tVal = tVal.Replace("\"", "\"\"");
                        tVal = "\"" + tVal + "\"";
                        result.Append(tVal + delimiter);
                    }
                }
                result.Length--;
                result.Append(System.Environment.NewLine);
            }

            return result.ToString();
        }

        public static void DataSetPrintAllErrors(System.Data.DataSet dataSet) {
            StringBuilder sb = new StringBuilder();
            foreach (System.Data.DataTable table in dataSet.Tables) {
                if (table.HasErrors) {
                    sb.AppendLine("-------------------------------------------------");
                    sb.AppendLine(table.TableName);

                    System.Data.DataRow[] rows = table.GetErrors();
                    for (int i = 0; i < rows.Length; i++) {
                        foreach (System.Data.DataColumn column in table.Columns) {
                            sb.AppendLine(column.ColumnName + " " + rows[i].GetColumnError(column));
                        }
                    }
                }
            }
            string s = sb.ToString();
            Log.obj(s);

        }

        public static bool DataReaderHasColumn(System.Data.SqlClient.SqlDataReader dr, string columnName) {
            for (int i = 0; i < dr.FieldCount; i++) {
                // A case-insensitive match lets callers check for a column before GetOrdinal,
                // which throws on a missing name.
                if (dr.GetName(i).Equals(columnName, StringComparison.InvariantCultureIgnoreCase)) {
                    return true;
                }
            }
            return false;
        }

        public static decimal CurrencyToDecimal(string s) {
            // Parses with the current culture and accepts "$1,234.50" or "12-". Parentheses and
            // exponents are not allowed, and failure throws FormatException.
            return Decimal.Parse(s, System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowTrailingWhite | System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowTrailingSign | System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowThousands | System.Globalization.NumberStyles.AllowCurrencySymbol);
        }

        
        /// <summary>
        /// Gets the attribute of the description and returns that since it cannot pass dynamically human readable text as part of the class
        /// </summary>
        public static string GetDescription(this System.Enum value) {
            // Falls back to ToString when no DescriptionAttribute is present. Single throws when
            // two members share the value, or when no member has it, such as a combined flags
            // value.
            return value
                .GetType()
                .GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)
                .Single(x => x.GetValue(null).Equals(value))
                .GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false)
                .Cast<System.ComponentModel.DescriptionAttribute>()
                .SingleOrDefault()
                ?.Description ?? value.ToString();
        }

        public static IEnumerable<T> RandomizeList<T>(this IEnumerable<T> source) {
            var rnd = new Random();
            // The key selector runs once per element in each pass, so the order is stable within
            // one enumeration. Because execution is deferred, every new enumeration shuffles
            // again.
            return source.OrderBy((item) => rnd.Next());
        }

        public static T ParseEnum<T>(string value) {
            // Case-insensitive. A numeric string is also accepted, even when no member has that
            // value. T must be an enum type.
            return (T)Enum.Parse(typeof(T), value, true);
        }


        public static void DeleteOldLogFiles(string s) {
            var folder = new System.IO.DirectoryInfo(s);
            // A missing folder is a no-op.
            if (folder.Exists) {
                foreach (System.IO.FileInfo file in folder.GetFiles()) {
                    // Every top-level file created more than 15 days before now, in local time, is
                    // deleted, whatever its name. A failed Delete throws and stops the loop.
                    if (file.CreationTime < DateTime.Now.AddDays(-15)) {
                        file.Delete();
                    }
                }
            }
        }


        /// <summary>
        /// Gets the image format of the image located at the filename path
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static ImageFormatEnum GetImageFormat(string file) {
            //0 = Bmp, 1 = Jpeg, 2 = Gif, 3 = Tiff, 4 = Png, 5 = Unknown
            byte[] header = new byte[4];

            //read the first four bytes
            using (BinaryReader stream = new BinaryReader(new FileStream(file, FileMode.Open, FileAccess.Read))) {
                // A file shorter than four bytes leaves the rest of the header as zero.
                stream.Read(header, 0, 4);
            }

            //check if the bytes match any images
            byte[] bmp = Encoding.ASCII.GetBytes("BM");            // BMP
            byte[] gif = Encoding.ASCII.GetBytes("GIF");           // GIF
            byte[] png = new byte[] { 137, 80, 78, 71 };             // PNG
            byte[] tiff = new byte[] { 73, 73, 42 };                 // TIFF
            byte[] tiff2 = new byte[] { 77, 77, 42 };                // TIFF
            byte[] jpeg = new byte[] { 255, 216, 255 };              // JPEG

            // Take compares each signature only over its own length, so the two-byte BMP check
            // looks at the first two bytes alone.
            if (bmp.SequenceEqual(header.Take(bmp.Length))) { return ImageFormatEnum.Bmp; }
            if (gif.SequenceEqual(header.Take(gif.Length))) { return ImageFormatEnum.Gif; }
            if (png.SequenceEqual(header.Take(png.Length))) { return ImageFormatEnum.Png; }
            if (tiff.SequenceEqual(header.Take(tiff.Length))) { return ImageFormatEnum.Tiff; }
            if (tiff2.SequenceEqual(header.Take(tiff2.Length))) { return ImageFormatEnum.Tiff; }
            if (jpeg.SequenceEqual(header.Take(jpeg.Length))) { return ImageFormatEnum.Jpeg; }
            return ImageFormatEnum.Unknown;
        }


        public static bool IsFileVideo(string fileextension) {
            var videoExtensions = new string[] { ".3g2"
                                , ".3gp"
                                , ".amv"
                                , ".asf"
                                , ".avi"
                                , ".drc"
                                , ".flv"
                                , ".flv"
                                , ".flv"
                                , ".gif"
                                , ".gifv"
                                , ".m4v"
                                , ".mkv"
                                , ".mng"
                                , ".mov"
                                , ".mp4"
                                , ".mpg"
                                , ".mpg"
                                , ".mts"
                                , ".mxf"
                                , ".nsv"
                                , ".ogv"
                                , ".rm"
                                , ".rmvb"
                                , ".roq"
                                , ".svi"
                                , ".viv"
                                , ".vob"
                                , ".webm"
                                , ".wmv"
                                , ".yuv"
                                , ".f4v"
                                , ".f4p"
                                , ".f4a"
                                , ".f4b"
                                , ".m4p"
                                , ".m4v"
                                , ".mp2"
                                , ".mpeg"
                                , ".mpe"
                                , ".mpv"
                                , ".m2ts"
                                , ".ts"
                                , ".ogg"
                                , ".mpeg"
                                , ".m2v"
                                , ".qt"
            };
            // The match is exact and case-sensitive and needs the leading dot, so ".MP4" or "mp4"
            // gives false.
            return videoExtensions.Contains(fileextension);

        }


    }
}
