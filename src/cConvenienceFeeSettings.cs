/*
 * Holds a one-character flag for each of seven payment types, set from a settings string whose
 * characters map in order to the fields below.
 */
namespace TaldeTo
{
    public class cConvenienceFeeSettings
    {
        public string CreditCard = "N";
        public string ElectronicCheck = "N";
        public string PaperCheck = "N";
        public string PINDebit = "N";
        public string Gift = "N";
        public string Cash = "N";
        public string Crypto = "N";

        public cConvenienceFeeSettings(string settings="")
        {
            Update_Flags(settings);
        }
        public void Update_Flags(string settings)
        {
            // A six-character string gets N added for the seventh (Crypto) position. Any other
            // null, empty or shorter string sets every flag to N. Characters after the seventh are
            // ignored.
            if (string.IsNullOrEmpty(settings)||settings.Length<7)
            {
                if (settings != null && settings.Length == 6) settings += "N";
                else settings = "NNNNNNN";
            }
            CreditCard = settings.Substring(0, 1);
            ElectronicCheck = settings.Substring(1, 1);
            PaperCheck = settings.Substring(2, 1);
            PINDebit = settings.Substring(3, 1);
            Gift = settings.Substring(4, 1);
            Cash = settings.Substring(5, 1);
            this.Crypto = settings.Substring(6,1);
        }



    }
}
