/*
 * Provides stand-alone format checks for card numbers, CVV2 codes, phone numbers, ZIP codes,
 * e-mail addresses and expiry dates. Each public check returns a bool and keeps no state between
 * calls. The phone and ZIP checks first reduce input to its digits through StripNonNumeric, and
 * the card check does the same with a regular expression. The CVV2 check needs the input to be
 * digits already, through isAllNumeric. Passing null to any of the string checks throws, since
 * each reads Length or calls Regex.Replace on it.
 */
using System;
using System.Text.RegularExpressions;

namespace TaldeTo
{
    public class Validate
    {
        /// <summary>
        /// Keeps only the ASCII digits 0 to 9, in order: "(555) 123-4567" becomes "5551234567".
        /// Every other character is dropped, non-ASCII digits included.
        /// </summary>
        private string StripNonNumeric(string sSource)
        {

            string sResultString = "";
            string sIndexChar = "";
            // go through the source string
            for (int i = 0; i < sSource.Length; i++)
            {
                // get the character at the pointer
                sIndexChar = sSource.Substring(i, 1);
                // is it a number?
                if ("0123456789".IndexOf(sIndexChar) > -1)
                {
                    // if so then add to the result
                    sResultString += sIndexChar;
                }
            }
            return sResultString;
        }
        //' Verify that the string contains only numeric values.
        private bool isAllNumeric(string sSource)
        {
            int iLength = sSource.Length;
            // at least one character
            if (iLength < 1)
            {
                return false;
            }
            // check each character for being numeric
            for (int i = 0; i < iLength; i++)
            {
                // is this a number?
                if ("0123456789".IndexOf(sSource.Substring(i, 1)) < 0)
                {
                    return false;
                }
            }
            // ok, it's a number!
            return true;
        }

        /// <summary>
        /// Applies the Luhn checksum after dropping every non-digit, so spaces and dashes are
        /// allowed; only inputs with 13 to 16 digits are checked at all. Example with 4111 1111
        /// 1111 1111, read in reverse: the eight even positions are all 1, so iDigit is 8. The odd
        /// positions give seven 1s doubled to 2 plus the leading 4 doubled to 8, so iMultDigit is
        /// 22. The sum, 30, divides by 10, so the number passes.
        /// </summary>
        public bool isValidCardNumber(string creditCardNumber)
        {
            creditCardNumber = Regex.Replace(creditCardNumber, @"[^0-9]", "");

            if (creditCardNumber.Length >= 13 && creditCardNumber.Length <= 16)
            {

                int iDigit = 0;
                int iMultDigit = 0;

                ///Define a new Character array to reverse the string.
                var chrArray = new char[creditCardNumber.Length];
                chrArray = creditCardNumber.ToCharArray();

                //Reverse the array & get it to local variable String.
                Array.Reverse(chrArray, 0, creditCardNumber.Length);

                for (int i = 0; i < creditCardNumber.Length; i++)
                {
                    if (i % 2 == 0)
                    {
                        // Subtracting 48, the code of '0', turns a digit character into its value.
                        iDigit += Convert.ToInt32(chrArray.GetValue(i)) - 48;
                    }
                    else
                    {
                        int iTemp = (Convert.ToInt32(chrArray[i]) - 48) * 2;
                        // A doubled digit of 10 to 18 is reduced by 9, which equals adding its two
                        // digits: 7 doubles to 14 and becomes 5.
                        if (iTemp > 9)
                        {
                            iTemp = iTemp - 9;
                        }
                        iMultDigit = iMultDigit + iTemp;
                    }
                }

                if ((iDigit + iMultDigit) % 10 == 0)
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        public bool isValidCVV2(string cvv2)
        {
            // Length is tested first, so "12345" fails on length, while "12a" passes the length
            // test and then fails isAllNumeric.
            if (cvv2.Length >= 3 && cvv2.Length <= 4 && isAllNumeric(cvv2))
            {
                return true;
            }
            else
                return false;
        }

        public bool isValidPhoneNumber(string phone)
        {
            phone = StripNonNumeric(phone);
            // Accepts 10 digits, or 11 when the first is 1: "1-555-123-4567" passes and
            // "2-555-123-4567" does not.
            if (phone.Length == 10 || (phone.Length == 11 && phone.IndexOf("1") == 0))
            {
                return true;
            }
            else
                return false;
        }

        public bool isValidZipCode(string zip)
        {
            zip = StripNonNumeric(zip);
            // Accepts five or nine digits, so both 12345 and 12345-6789 pass and any other count
            // fails.
            if (zip.Length == 5 || zip.Length == 9)
            {
                return true;
            }
            else
                return false;
        }

        public bool isValidEmail(string email)
        { // <---- NOT RFC2822  COMPLIANT!!!!
            if (email.Length < 1)
                return false;
            else if (email.IndexOf("@") == -1)
                return false;
            else if (email.IndexOf(".") == -1)
                return false;
            else if (email.IndexOf("@") == 0 || email.IndexOf(",") == 0)
                return false;
            else if (email.Substring(email.Length - 1, 1) == "@" || email.Substring(email.Length - 1, 1) == ",")
                return false;
            else
                return true;
        }


        public bool isValidExpDate(int month, int year)
        {
            // Two-digit years count from 2000, so 27 becomes 2027.
            if (year < 100)
            {
                year = year + 2000;
            }
            // Both sides are set to the first of their month, so a card that expires in the
            // current month still passes.
            if (month > 0 && month < 13)
            {
                // If exp month Greater Than or equal to Todays month - Good
                return Convert.ToDateTime(month.ToString() + "/01/" + year.ToString()) >= Convert.ToDateTime(DateTime.Now.Month.ToString() + "/01/" + DateTime.Now.Year.ToString());
            }
            else
            {
                // A month outside 1..12 is not a valid date.
                return false;
            }
        }
    }
}
