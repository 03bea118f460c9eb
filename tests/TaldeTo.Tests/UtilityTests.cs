/*
 * Unit tests for Utility helpers that need no gateway: tag extraction and XML escaping, string
 * conversions with fallbacks, pipe-delimited pairs, reflection mapping to query pairs, field
 * copying and currency formatting. Target and Holder are small types whose public members the
 * reflection and copy helpers walk.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Xunit;

namespace TaldeTo.Tests
{
    public class UtilityTests
    {
        /// <summary>
        /// Has only properties, which ReflectGet and ReflectSet map.
        /// </summary>
        public class Target
        {
            public string name { get; set; }
            public int count { get; set; }
            public string note { get; set; }
        }

        /// <summary>
        /// Uses public fields. inner starts with its own Target, and missing starts null.
        /// </summary>
        public class Holder
        {
            public string label;
            public Target inner = new Target();
            public Target missing;
            public List<string> tags = new List<string>();
        }

        [Fact]
        public void XmlExtractAndEncode()
        {
            string xml = "<Reply><response>SUCCESS</response><responseurl>u</responseurl><count>12</count><flag>TRUE</flag><note>A &amp; B\r\n</note><empty></empty></Reply>";

            // Tag names match regardless of case.
            Assert.Equal("SUCCESS", Utility.XMLExtract(xml, "RESPONSE"));
            // Entities are decoded and the trailing line break is dropped.
            Assert.Equal("A & B", Utility.XMLExtract(xml, "note"));
            // An empty element and an absent one both give an empty string.
            Assert.Equal("", Utility.XMLExtract(xml, "empty"));
            Assert.Equal("", Utility.XMLExtract(xml, "absent"));
            Assert.Equal(12, Utility.XMLExtractI(xml, "count"));
            // Text that is not a number gives 0.
            Assert.Equal(0, Utility.XMLExtractI(xml, "note"));
            Assert.True(Utility.XMLExtractBool(xml, "flag"));
            // Text that is not a date gives null.
            Assert.Null(Utility.XMLExtractNullableDate(xml, "note"));
            // Matches ignore case and include their tags. The self-closing <b/> and the unclosed
            // <a>3 are not returned.
            Assert.Equal(new[] { "<a>1</a>", "<A>2</A>" }, Utility.XMLExtractMulti("<a>1</a><b/><A>2</A><a>3", "a"));
            // All five special characters are escaped, and an existing &amp; is escaped again.
            Assert.Equal("&lt;a href=&quot;x&quot;&gt;Tom&apos;s &amp;amp;", Utility.XMLEncode("<a href=\"x\">Tom's &amp;"));
            Assert.Equal("<x>&amp;</x>", Utility.XMLDecode(Utility.XMLEncode("<x>&amp;</x>")));

            var fields = new Dictionary<string, string>();
            // The skip list ignores case, since "SKIP" drops <skip>, and values containing "/" are
            // kept whole.
            Utility.XMLExtractAll("<date>12/31/2025</date><skip>1</skip><path>a/b</path>", fields, new List<string> { "SKIP" });
            Assert.Equal(new Dictionary<string, string> { { "date", "12/31/2025" }, { "path", "a/b" } }, fields);
        }

        [Fact]
        public void SafeStringConversionsFallBackToTheirDefaults()
        {
            // Surrounding spaces are ignored, but trailing junk falls back to the default.
            Assert.Equal(42, Utility.safe_str_to_int(" 42 ", 7));
            Assert.Equal(7, Utility.safe_str_to_int("4x", 7));
            Assert.True(Utility.safe_str_to_bool(" yes ", false));
            Assert.False(Utility.safe_str_to_bool("F", true));
            Assert.True(Utility.safe_str_to_bool("YE", true));
            Assert.Equal(2.5, Utility.safe_str_to_double("2.5", 0));
            Assert.Equal(-1, Utility.safe_str_to_double("two", -1));
            // Amounts are truncated, not rounded, to two decimals: 12.349 gives 12.34.
            Assert.Equal("12.34", Utility.safe_str_to_amount("12.349", "x"));
            Assert.Equal("19.99", Utility.safe_str_to_amount("19.99", "x"));
            Assert.Equal("x", Utility.safe_str_to_amount("", "x"));
            Assert.Equal(new DateTime(2026, 12, 1), Utility.safe_str_to_date("2026-12-01", DateTime.MinValue));
            Assert.Equal(DateTime.MinValue, Utility.safe_str_to_datetime("not a date", DateTime.MinValue));
            // Blank input gives null, while unparsable text gives the supplied default.
            Assert.Null(Utility.safe_str_to_nullable_datetime(" ", DateTime.MaxValue));
            Assert.Equal(DateTime.MaxValue, Utility.safe_str_to_nullable_datetime("never", DateTime.MaxValue));
            // Enum names match regardless of case.
            Assert.Equal(DayOfWeek.Friday, Utility.safe_str_to_enum("friday", typeof(DayOfWeek), DayOfWeek.Monday));
            Assert.Equal(DayOfWeek.Monday, Utility.safe_str_to_enum("someday", typeof(DayOfWeek), DayOfWeek.Monday));
        }

        [Fact]
        public void PipeDelimitedPairsRoundTrip()
        {
            var pairs = new Dictionary<string, string> { { "room", "214" }, { "note", "a=b" } };

            string text = Utility.Dictionary2PipeDelimitedMatchedPairs(pairs);

            // Pairs join in insertion order. A value may itself contain "=", so parsing splits
            // each pair at its first "=".
            Assert.Equal("room=214|note=a=b", text);
            // A trailing segment with no "=" is dropped when parsing back.
            Assert.Equal(pairs, Utility.PipeDelimitedMatchedPairs2Dictionary(text + "|junk"));
        }

        [Fact]
        public void ReflectGetAndReflectSetMapPropertiesToQueryPairs()
        {
            var target = new Target { name = "A&B shop", count = 3, note = "" };

            // Values are percent-escaped, with the space as %20, and the empty note is left out.
            Assert.Equal("name=A%26B%20shop&count=3", Utility.ReflectGet(target));

            var read = new Target();
            // Keys match regardless of case, unknown keys are ignored, and count is parsed to an
            // int.
            Utility.ReflectSet(read, new Dictionary<string, string> { { "name", "Cafe" }, { "count", "9" }, { "NOTE", "case differs" }, { "other", "x" } });
            Assert.Equal(new object[] { "Cafe", 9, "case differs" }, new object[] { read.name, read.count, read.note });
        }

        [Fact]
        public void CopyFieldsToCopiesIntoTheTargetsOwnObjects()
        {
            var source = new Holder { label = "from", inner = new Target { name = "n" }, missing = new Target(), tags = new List<string> { "a" } };
            var target = new Holder();
            var targetInner = target.inner;

            source.CopyFieldsTo(target);

            Assert.Equal("from", target.label);
            // A field holding an object on both sides is copied into the target's existing object
            // rather than replaced.
            Assert.Same(targetInner, target.inner);
            // A target field that is null takes the source's reference instead.
            Assert.Same(source.missing, target.missing);
            Assert.Equal(new[] { "a" }, target.tags);
        }

        [Fact]
        public void FormatCurrencyFormatsNumbersAndPassesMarkersThrough()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // Formatting depends on culture, so the test pins en-US and restores the caller's
            // culture in finally.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                Assert.Equal("$1,234.50", Utility.FormatCurrency("1234.5"));
                // Unparsable text becomes $0.00, except "n/a", which passes through unchanged.
                // null gives an empty string.
                Assert.Equal("$0.00", Utility.FormatCurrency("abc"));
                Assert.Equal("n/a", Utility.FormatCurrency("n/a"));
                Assert.Equal("", Utility.FormatCurrency(null));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
