/*
 * Checks Validation's string checks against accepted and rejected samples. Most checks let null,
 * empty or blank input pass unless the optional second argument is true, which makes a value
 * required. Dates are parsed in en-US, so month comes before day.
 */
using System.Globalization;
using System.Threading;
using FogofDM;
using Xunit;

namespace Tests
{
    public class ValidationTests
    {
        [Fact]
        public void IsNumeric()
        {
            Assert.True(Validation.IsNumeric("-42"));
            // Only whole numbers count; "1.5" fails.
            Assert.False(Validation.IsNumeric("1.5"));
            // Blank input passes unless the second argument makes the value required.
            Assert.True(Validation.IsNumeric(" "));
            Assert.False(Validation.IsNumeric(" ", true));
        }

        [Fact]
        public void IsMoney()
        {
            Assert.True(Validation.IsMoney("$1,234.50"));
            // Parentheses for negatives are accepted here, unlike in Common.CurrencyToDecimal.
            Assert.True(Validation.IsMoney("(5)"));
            Assert.False(Validation.IsMoney("five"));
            Assert.True(Validation.IsMoney(""));
            Assert.False(Validation.IsMoney("", true));
        }

        [Fact]
        public void IsUsername()
        {
            Assert.True(Validation.IsUsername("abcd"));
            Assert.False(Validation.IsUsername("abc"));
            // Usernames are 4 to 24 characters long, without spaces.
            Assert.True(Validation.IsUsername(new string('a', 24)));
            Assert.False(Validation.IsUsername(new string('a', 25)));
            Assert.False(Validation.IsUsername("ab cd"));
            Assert.True(Validation.IsUsername(null));
            Assert.False(Validation.IsUsername("", true));
        }

        [Fact]
        public void IsDate()
        {
            // With en-US, 12/31 is month/day, and 31/12 has no month 31.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            Assert.True(Validation.IsDate("12/31/2020"));
            Assert.False(Validation.IsDate("31/12/2020"));
            Assert.True(Validation.IsDate("  "));
        }

        [Fact]
        public void IsEmail()
        {
            Assert.True(Validation.IsEmail("dm@fog.example.com"));
            // A bracketed IP address is accepted as the domain.
            Assert.True(Validation.IsEmail("dm@[10.0.0.1]"));
            // The six-letter top-level domain ".museum" is rejected.
            Assert.False(Validation.IsEmail("dm@fog.museum"));
            Assert.False(Validation.IsEmail("dm.fog.com"));
            Assert.True(Validation.IsEmail(" "));
            Assert.False(Validation.IsEmail(" ", true));
        }

        [Fact]
        public void NumberAndSsnLists()
        {
            // Commas, semicolons, colons, spaces and empty entries all act as separators.
            Assert.True(Validation.IsNumberList("1, 2;3:,,4"));
            Assert.False(Validation.IsNumberList("1,x"));
            // "1234" passes, while "123" and "12a4" fail.
            Assert.True(Validation.IsSSN("1234"));
            Assert.False(Validation.IsSSN("123"));
            Assert.False(Validation.IsSSN("12a4"));
            Assert.True(Validation.IsSSN(""));
            Assert.False(Validation.IsSSN("", true));
            Assert.True(Validation.IsSSNList("1234, 5678"));
            // Each item is checked on its own, so one short item fails the whole list.
            Assert.False(Validation.IsSSNList("1234,567"));
        }

        [Fact]
        public void HasNumber()
        {
            Assert.True(Validation.HasNumber("room 7"));
            // Only digits count, so "-room" has no number.
            Assert.False(Validation.HasNumber("-room"));
            Assert.False(Validation.HasNumber(null));
        }
    }
}
