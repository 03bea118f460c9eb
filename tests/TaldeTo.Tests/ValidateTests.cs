/*
 * Runs every validator on TaldeTo's Validate member in one xUnit fact, pairing an accepted input
 * with a rejected one.
 */
using System;
using Xunit;

namespace TaldeTo.Tests
{
    public class ValidateTests
    {
        [Fact]
        public void ValidateAcceptsGoodInputsAndRejectsBadOnes()
        {
            var validate = new TaldeTo().Validate;
            // Gives a two-digit year one ahead of now; in 2025 this is 26.
            int nextYear = DateTime.Now.Year + 1 - 2000;

            Assert.True(validate.isValidCardNumber("4111 1111 1111 1111"));
            // Differs from the accepted number only in its last digit.
            Assert.False(validate.isValidCardNumber("4111 1111 1111 1112"));
            Assert.True(validate.isValidCVV2("1234"));
            Assert.False(validate.isValidCVV2("12a"));
            Assert.True(validate.isValidPhoneNumber("1-555-123-4567"));
            Assert.False(validate.isValidPhoneNumber("2-555-123-4567"));
            Assert.True(validate.isValidZipCode("12345-6789"));
            Assert.False(validate.isValidZipCode("1234"));
            Assert.True(validate.isValidEmail("payer@shop.test"));
            Assert.False(validate.isValidEmail("@shop.test"));
            // Reads the clock, so the result follows the current date.
            Assert.True(validate.isValidExpDate(DateTime.Now.Month, nextYear));
            Assert.False(validate.isValidExpDate(DateTime.Now.Month, DateTime.Now.Year - 1));
            // Month 13 is outside 1 to 12.
            Assert.False(validate.isValidExpDate(13, nextYear));
        }
    }
}
