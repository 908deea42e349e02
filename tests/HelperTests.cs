/*
 * Pins down the behaviour of the Common helpers for CSV, strings, hashes, random values, images,
 * file types, money, enums and diagnostics. Each fact gives concrete inputs and exact expected
 * outputs, including edge cases such as empty strings, nulls and overflow limits.
 * Culture-dependent checks switch the thread to en-US first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using FogofDM;
using Xunit;

namespace Tests
{
    public class HelperTests
    {
        /// <summary>
        /// The expected CSV breaks lines with Environment.NewLine, so the expected text is built
        /// from it.
        /// </summary>
        static readonly string NL = Environment.NewLine;

        static void UseEnUs()
        {
            // Currency and number formatting depend on the thread culture, so en-US is fixed
            // before those checks.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        }

        [Fact]
        public void DataTableToCsvQuotesValuesAndLeavesNullsEmpty()
        {
            var table = new DataTable();
            table.Columns.Add("Name");
            table.Columns.Add("Note");
            table.Rows.Add("Orc", "says \"hi\"");
            table.Rows.Add("Elf", DBNull.Value);

            // With the header on, values are quoted and inner quotes doubled. DBNull gives an
            // empty, unquoted field, and every row, the last one too, ends with a newline.
            Assert.Equal("Name,Note" + NL + "\"Orc\",\"says \"\"hi\"\"\"" + NL + "\"Elf\"," + NL, Common.DataTableToCSV(table, ",", true));
            // Without the header the output starts directly with the first data row.
            Assert.StartsWith("\"Orc\"", Common.DataTableToCSV(table, ",", false));
        }

        [Fact]
        public void StringHelpers()
        {
            // Matches are counted without overlap: "aaaa" holds "aa" twice, not three times. An
            // empty pattern counts as zero.
            Assert.Equal(2, Common.CountStringOccurrences("aaaa", "aa"));
            Assert.Equal(0, Common.CountStringOccurrences("aaaa", ""));
            // The delimiters stay in the result as their own items, and "<=" is kept whole rather
            // than split at "<".
            Assert.Equal(new List<string> { "a", "<=", "b", "<", "c" }, Common.SplitAndKeep("a<=b<c", new[] { "<=", "<" }));
            // A delimiter at the start yields an empty first item.
            Assert.Equal(new List<string> { "", "+", "a" }, Common.SplitAndKeep("+a", new[] { "+" }));
            // The apostrophe becomes %, and the run of two spaces becomes a single %.
            Assert.Equal("O%Brien%Co", Common.ReplaceSpecialCharactersWithWildCard("O'Brien  Co"));
            // Tabs, newlines and repeated spaces collapse to one space, and the ends are trimmed.
            Assert.Equal("a b", Common.TrimSpacesBetweenString("  a \t\n b "));
            // Tags are removed, even the unclosed "<i" at the end, and the remaining & is
            // HTML-encoded.
            Assert.Equal("x &amp; y", Common.StripHTMLTags("<b>x & y</b><i"));
            // The five-character input comes back as four characters, with / turned into an
            // underscore.
            Assert.Equal("a_b_", Common.MakeValidFileName("a/b%."));
            Assert.Equal("b" + NL + "c", Common.DeleteLinesFromString("a" + NL + "b" + NL + "c", 1));
            // Deleting every line yields null, not an empty string.
            Assert.Null(Common.DeleteLinesFromString("a", 1));
            Assert.Equal("5551234567", Common.CleanStringOfNonDigits("(555) 123-4567"));
            Assert.Equal("6789", Common.UIN_ExtractLast4Digits("123456789"));
            // Input shorter than four digits is returned whole.
            Assert.Equal("12", Common.UIN_ExtractLast4Digits("12"));
            // A non-digit makes parsing fail with FormatException.
            Assert.Throws<FormatException>(() => Common.UIN_ExtractLast4Digits("12a4"));
        }

        [Fact]
        public void HashesAndRandomValues()
        {
            // The digest is upper-case hexadecimal.
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", Common.CalculateMD5Hash("abc"));
            // "é" hashes like "?", so characters outside ASCII turn into ? before hashing.
            Assert.Equal(Common.CalculateMD5Hash("?"), Common.CalculateMD5Hash("é"));
            // The client-id hash is the first 15 characters of the lower-case MD5 hex.
            Assert.Equal("900150983cd24fb", Common.CalculateCliendIdHash("abc"));
            Assert.Matches("^[0-9]{8}$", Common.Create8DigitString());
            // The upper bound is exclusive: (3, 5) gives 3 or 4.
            Assert.InRange(Common.RandomGetInt(3, 5), 3, 4);
            Assert.Throws<ArgumentOutOfRangeException>(() => Common.RandomGetInt(5, 3));
            var list = Enumerable.Range(1, 20).ToList();
            // Sorting the shuffled list restores the original, so RandomizeList only reorders and
            // neither drops nor repeats items.
            Assert.Equal(list, list.RandomizeList().OrderBy(i => i));
        }

        [Fact]
        public void ImagesAndFiles()
        {
            // 800 x 600 into 400 x 400 uses the smaller factor, min(0.5, 0.667) = 0.5, giving 400
            // x 300.
            Assert.Equal(new Size(400, 300), Common.ScaleSize(new Size(800, 600), new Size(400, 400)));
            // Scaling also enlarges: 8 x 6 into 40 x 40 uses min(5, 6.67) = 5, giving 40 x 30.
            Assert.Equal(new Size(40, 30), Common.ScaleSize(new Size(8, 6), new Size(40, 40)));

            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpg");
            using (var img = new Bitmap(20, 10))
            {
                Common.RotateImage(img, file, ImageFormat.Jpeg);
                // RotateImage turns the passed image in place, so its 20 x 10 size becomes 10 x
                // 20, and it also saves it to the file.
                Assert.Equal(new Size(10, 20), img.Size);
            }
            Assert.Equal(Common.ImageFormatEnum.Jpeg, Common.GetImageFormat(file));
            using (var img = Image.FromFile(file)) Assert.Equal(new Size(10, 20), img.Size);
            using (var img = new Bitmap(20, 10)) img.Save(file, ImageFormat.Png);
            Assert.Equal(Common.ImageFormatEnum.Png, Common.GetImageFormat(file));
            using (var img = new Bitmap(20, 10)) Common.RotateImage(img, file, ImageFormat.Bmp);
            Assert.Equal(Common.ImageFormatEnum.Bmp, Common.GetImageFormat(file));
            // Two bytes "BM" are enough for Bmp, so the format is read from the leading bytes, not
            // from the .jpg name.
            File.WriteAllBytes(file, new byte[] { (byte)'B', (byte)'M' });
            Assert.Equal(Common.ImageFormatEnum.Bmp, Common.GetImageFormat(file));
            File.WriteAllText(file, "text");
            Assert.Equal(Common.ImageFormatEnum.Unknown, Common.GetImageFormat(file));
            File.Delete(file);

            Assert.True(Common.IsFileVideo(".mp4"));
            // Extensions must be lower case and include the dot.
            Assert.False(Common.IsFileVideo(".MP4"));
            Assert.False(Common.IsFileVideo("mp4"));
            Assert.False(Common.IsFileVideo(".png"));
        }

        [Fact]
        public void NumbersAndMoney()
        {
            UseEnUs();
            // The currency format has no decimals, so 1234.56 rounds to $1,235. Negatives carry a
            // leading minus instead of parentheses.
            Assert.Equal("$1,235", 1234.56m.ToString("C", Common.NumberFormatCurrency()));
            Assert.Equal("-$5", (-5m).ToString("C", Common.NumberFormatCurrency()));
            // Surrounding spaces, the currency symbol and the thousands separator are accepted.
            Assert.Equal(1234.50m, Common.CurrencyToDecimal(" $1,234.50 "));
            // A trailing minus is read as a negative sign, but parentheses are rejected.
            Assert.Equal(-12m, Common.CurrencyToDecimal("12-"));
            Assert.Throws<FormatException>(() => Common.CurrencyToDecimal("(5)"));
            Assert.Equal("0.0 bytes", Common.FileSizeSuffix(0));
            // 1536 / 1024 = 1.5, shown as "1.5 KB" with one decimal.
            Assert.Equal("1.5 KB", Common.FileSizeSuffix(1536));
            Assert.Equal("-1.5 KB", Common.FileSizeSuffix(-1536));
            // long.MinValue is -2^63, and 2^63 / 2^60 = 8, so the result is "-8.0 EB" with no
            // overflow.
            Assert.Equal("-8.0 EB", Common.FileSizeSuffix(long.MinValue));
            // Halves go to the even ten: 25 becomes 20 and 35 becomes 40.
            Assert.Equal(20, 25.RoundOffTenth());
            Assert.Equal(40, 35.RoundOffTenth());
        }

        enum Door
        {
            [Description("Secret door")] Secret,
            Plain
        }

        [Fact]
        public void Enums()
        {
            // The Description attribute is used when present; otherwise the member name.
            Assert.Equal("Secret door", Door.Secret.GetDescription());
            Assert.Equal("Plain", Door.Plain.GetDescription());
            // Parsing ignores case and accepts numeric strings as the cast value. An unknown name
            // throws ArgumentException.
            Assert.Equal(MapFileType.Animated, Common.ParseEnum<MapFileType>("animated"));
            Assert.Equal((MapFileType)7, Common.ParseEnum<MapFileType>("7"));
            Assert.Throws<ArgumentException>(() => Common.ParseEnum<MapFileType>("Nope"));
        }

        [Fact]
        public void Diagnostics()
        {
            // True when a debugger is attached or the lower-cased machine name contains "dev".
            Assert.Equal(System.Diagnostics.Debugger.IsAttached || Environment.MachineName.ToLower().Contains("dev"), Common.IsDebug(true));
            Dictionary<string, string> usage = Common.MemoryUsage();
            Assert.Equal(11, usage.Count);
            // The values are byte counts formatted with a size suffix.
            Assert.Matches(@"^[\d.,]+ (bytes|KB|MB|GB)$", usage["WorkingSet64"]);
            // {"a":1} is seven characters, so the size is the length of the object's JSON text.
            Assert.Equal(7, Common.GetObjectSize(new { a = 1 }));
            var loop = new List<object>();
            loop.Add(loop);
            // A list that holds itself makes Json.NET throw on the reference loop.
            Assert.Throws<Newtonsoft.Json.JsonSerializationException>(() => Common.GetObjectSize(loop));
        }
    }
}
