/*
 * Tests how cConvenienceFeeSettings reads a site's flag code: eight characters keep the first
 * seven, six leave the last flag N, and three or null give all N.
 */
using Xunit;

namespace TaldeTo.Tests
{
    public class ConvenienceFeeSettingsTests
    {
        /// <summary>
        /// Joins the seven flags in code order, so each assertion checks every position in one
        /// string.
        /// </summary>
        static string Flags(cConvenienceFeeSettings s)
        {
            return s.CreditCard + s.ElectronicCheck + s.PaperCheck + s.PINDebit + s.Gift + s.Cash + s.Crypto;
        }

        [Fact]
        public void SevenSixAndTooFewFlagsFromASitesCode()
        {
            var settings = new cConvenienceFeeSettings("YNYNYNYX");
            Assert.Equal("YNYNYNY", Flags(settings));

            settings.Update_Flags("YYYYYY");
            Assert.Equal("YYYYYYN", Flags(settings));

            settings.Update_Flags("YYY");
            Assert.Equal("NNNNNNN", Flags(settings));
            Assert.Equal("NNNNNNN", Flags(new cConvenienceFeeSettings(null)));
        }
    }
}
