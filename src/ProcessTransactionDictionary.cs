/*
 * A ValidatedDictionary whose allowed and forbidden key lists come from factories. Each factory
 * first tries Load. If that fails, it writes a built-in default list to the passed list and saves
 * it, and otherwise it uses what Load put into AllowedKeys or ForbiddenKeys. The built-in allowed
 * list is a fixed set of transaction field names, and the built-in forbidden list is empty.
 */
using System.Collections.Generic;

namespace TaldeTo
{
    public class ProcessTransactionDictionary : ValidatedDictionary
    {
        /// <summary>
        /// The base constructor receives nulls because instance methods cannot be named in a
        /// constructor initializer. The real factories are attached by SetRules once the object
        /// exists.
        /// </summary>
        public ProcessTransactionDictionary() : base(null, null, false)
        {
            base.SetRules(AllowedKeyFactory, ForbiddenKeyFactory, false);
        }
     
        /// <summary>
        /// When Load fails, the built-in defaults are used and saved. When it succeeds, the keys
        /// that Load read into AllowedKeys are returned.
        /// </summary>
        protected List<string> AllowedKeyFactory()
        {
            List<string> keys = new List<string>();

            if (!Load(true)) 
            {
                Default_Keys(true, keys);
                Save(true, keys);
            }
            else
                keys = AllowedKeys;
                        
            return (keys);
        }

        /// <summary>
        /// Same pattern as AllowedKeyFactory with false. Since Default_Keys adds nothing for false,
        /// a failed Load saves and returns an empty list.
        /// </summary>
        protected List<string> ForbiddenKeyFactory()
        {
            List<string> keys = new List<string>();

            if (!Load(false))
            {
                Default_Keys(false, keys);
                Save(false, keys);
            }            
            else
                keys = ForbiddenKeys;

            return (keys);
        }

        /// <summary>
        /// Appends to the list passed in rather than replacing it. Key spellings and mixed case are
        /// kept exactly as written.
        /// </summary>
        protected void Default_Keys(bool allowed, List<string> keys)
        {
            if (allowed)
            {
                keys.Add("AmtClinic4W");
                keys.Add("AmtDental4X");
                keys.Add("AmtHealth4S");
                keys.Add("AmtPrescr4U");
                keys.Add("AmtVision4V");
                keys.Add("Auditadjust");
                keys.Add("auditno");
                keys.Add("chargetype");
                keys.Add("checkindate");
                keys.Add("checkintime");
                keys.Add("checkoutdate");
                keys.Add("checkouttime");
                keys.Add("customercode");
                keys.Add("duplicates_window");
                keys.Add("ebt");
                keys.Add("ebt_transid");
                keys.Add("egoodsindicator");
                keys.Add("extracharge");
                keys.Add("feeusagetype");
                keys.Add("IIASindicator");
                keys.Add("IIASVerified");
                keys.Add("match_window");
                keys.Add("nonroomcharge");
                keys.Add("noshow");
                keys.Add("prestigiousind");
                keys.Add("quasicash");
                keys.Add("RentalAgrmntNbr");
                keys.Add("rentalcity");
                keys.Add("RentalClassID");
                keys.Add("rentaldate");
                keys.Add("rentaldistance");
                keys.Add("rentaldistanceunit");
                keys.Add("rentallocationdba");
                keys.Add("rentalreturndate");
                keys.Add("rentalreturntime");
                keys.Add("rentalstate");
                keys.Add("rentaltime");
                keys.Add("rentername");
                keys.Add("retrievalrefno");
                keys.Add("returncity");
                keys.Add("returnlocationid");
                keys.Add("returnstate");
                keys.Add("roomamount");
                keys.Add("roomnumber");
                keys.Add("roomrate");
                keys.Add("roomratetax");
                keys.Add("roomtax");
                keys.Add("shipdate");
                keys.Add("stayduration");
                keys.Add("use_pooled");
                keys.Add("vehicleclassid");
                keys.Add("voucherno");
            }
            else
            {
            }
        }
    }    
}
