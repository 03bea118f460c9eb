/*
 * Holds several groups of settings, each a flat class whose fields are all strings read from XML
 * by element name. Every class follows one pattern: the constructor clears all fields to empty
 * strings and then, given a source, copies each field across, giving an independent copy since
 * strings are immutable. Clear resets every field, and DeSerialize assigns every field from the
 * same xml text using Utility.XMLExtract. Values stay as text; nothing here converts them to
 * numbers or booleans. cGTI and cCGW share four field names and cGMS and cVER share two, yet each
 * is a separate type with no common base.
 */
using System;

namespace TaldeTo
{
    /// <summary>
    /// Ten settings, all kept as raw strings such as flags and a floor value.
    /// </summary>
    public class cECC
    {
        public string active;
        public string date_of_birth_enabled;
        public string auth_only_enabled;
        public string phone10_enabled;
        public string service_type;
        public string imaging_check_reader;
        public string conversion_only;
        public string swipe_dl_dob_prompt_enabled;
        public string swipe_dl_dob_prompt_floor;
        public string certegy_merchant_id;

        /// <summary>
        /// Pass an existing instance to copy it, or nothing for an all-empty instance.
        /// </summary>
        public cECC(cECC source = null)
        {
            // Runs first so every field is a string even when source is null; fields that are null
            // on source are still copied as null.
            Clear();
            if (source != null)
            {
                this.active = source.active;
                this.date_of_birth_enabled = source.date_of_birth_enabled;
                this.auth_only_enabled = source.auth_only_enabled;
                this.phone10_enabled = source.phone10_enabled;
                this.service_type = source.service_type;
                this.imaging_check_reader = source.imaging_check_reader;
                this.conversion_only = source.conversion_only;
                this.swipe_dl_dob_prompt_enabled = source.swipe_dl_dob_prompt_enabled;
                this.swipe_dl_dob_prompt_floor = source.swipe_dl_dob_prompt_floor;
                this.certegy_merchant_id = source.certegy_merchant_id;
            }
        }

        public void Clear()
        {
            this.active = "";
            this.date_of_birth_enabled = "";
            this.auth_only_enabled = "";
            this.phone10_enabled = "";
            this.service_type = "";
            this.imaging_check_reader = "";
            this.conversion_only = "";
            this.swipe_dl_dob_prompt_enabled = "";
            this.swipe_dl_dob_prompt_floor = "";
            this.certegy_merchant_id = "";
        }

        /// <summary>
        /// Assigns all ten fields on each call without Clear, so values from an earlier parse never
        /// linger; the fragment passed should hold only this group, since nothing here scopes the
        /// tag lookup.
        /// </summary>
        public void DeSerialize(String xml)
        {
            this.active = Utility.XMLExtract(xml, "active");
            this.date_of_birth_enabled = Utility.XMLExtract(xml, "date_of_birth_enabled");
            this.auth_only_enabled = Utility.XMLExtract(xml, "auth_only_enabled");
            this.phone10_enabled = Utility.XMLExtract(xml, "phone10_enabled");
            this.service_type = Utility.XMLExtract(xml, "service_type");
            this.imaging_check_reader = Utility.XMLExtract(xml, "imaging_check_reader");
            this.conversion_only = Utility.XMLExtract(xml, "conversion_only");
            this.swipe_dl_dob_prompt_enabled = Utility.XMLExtract(xml, "swipe_dl_dob_prompt_enabled");
            this.swipe_dl_dob_prompt_floor = Utility.XMLExtract(xml, "swipe_dl_dob_prompt_floor");
            this.certegy_merchant_id = Utility.XMLExtract(xml, "certegy_merchant_id");
        }
    }

    /// <summary>
    /// Two settings, copied and parsed the same way as cECC.
    /// </summary>
    public class cCER
    {
        public string merchantid;
        public string transtype;

        /// <summary>
        /// Clear runs before the copy, so a null source leaves both fields empty.
        /// </summary>
        public cCER(cCER source = null)
        {
            Clear();
            if (source != null)
            {
                this.merchantid = source.merchantid;
                this.transtype = source.transtype;
            }
        }

        public void Clear()
        {
            this.merchantid = "";
            this.transtype = "";
        }

        /// <summary>
        /// Both fields are overwritten from the given fragment.
        /// </summary>
        public void DeSerialize(String xml)
        {
            this.merchantid = Utility.XMLExtract(xml, "merchantid");
            this.transtype = Utility.XMLExtract(xml, "transtype");
        }
    }

    /// <summary>
    /// Same four fields as cCGW, so its DeSerialize must receive only the cGTI fragment or it may
    /// pick up values meant for another group.
    /// </summary>
    public class cGTI
    {
        public string seccodes;
        public string defaultseccode;
        public string defaulttranstype;
        public string popverificationonly;

        public cGTI(cGTI source = null)
        {
            Clear();
            if (source != null)
            {
                this.seccodes = source.seccodes;
                this.defaultseccode = source.defaultseccode;
                this.defaulttranstype = source.defaulttranstype;
                this.popverificationonly = source.popverificationonly;
            }
        }

        public void Clear()
        {
            this.seccodes = "";
            this.defaultseccode = "";
            this.defaulttranstype = "";
            this.popverificationonly = "";
        }

        /// <summary>
        /// Overwrites all four fields from the given fragment.
        /// </summary>
        public void DeSerialize(String xml)
        {
            this.seccodes = Utility.XMLExtract(xml, "seccodes");
            this.defaultseccode = Utility.XMLExtract(xml, "defaultseccode");
            this.defaulttranstype = Utility.XMLExtract(xml, "defaulttranstype");
            this.popverificationonly = Utility.XMLExtract(xml, "popverificationonly");
        }
    }

    /// <summary>
    /// Shares its tag names with cGTI; keep the fragments apart when parsing.
    /// </summary>
    public class cCGW
    {
        public string seccodes;
        public string defaultseccode;
        public string defaulttranstype;
        public string popverificationonly;

        public cCGW(cCGW source = null)
        {
            Clear();
            if (source != null)
            {
                this.seccodes = source.seccodes;
                this.defaultseccode = source.defaultseccode;
                this.defaulttranstype = source.defaulttranstype;
                this.popverificationonly = source.popverificationonly;
            }
        }

        public void Clear()
        {
            this.seccodes = "";
            this.defaultseccode = "";
            this.defaulttranstype = "";
            this.popverificationonly = "";
        }

        /// <summary>
        /// Overwrites all four fields from the given fragment.
        /// </summary>
        public void DeSerialize(String xml)
        {
            this.seccodes = Utility.XMLExtract(xml, "seccodes");
            this.defaultseccode = Utility.XMLExtract(xml, "defaultseccode");
            this.defaulttranstype = Utility.XMLExtract(xml, "defaulttranstype");
            this.popverificationonly = Utility.XMLExtract(xml, "popverificationonly");
        }
    }

    /// <summary>
    /// Two fields, the same names as cVER and a subset of cGTI and cCGW.
    /// </summary>
    public class cGMS
    {
        public string seccodes;
        public string defaultseccode;

        public cGMS(cGMS source = null)
        {
            Clear();
            if (source != null)
            {
                this.seccodes = source.seccodes;
                this.defaultseccode = source.defaultseccode;
            }
        }

        public void Clear()
        {
            this.seccodes = "";
            this.defaultseccode = "";
        }

        /// <summary>
        /// Overwrites both fields from the given fragment.
        /// </summary>
        public void DeSerialize(String xml)
        {
            this.seccodes = Utility.XMLExtract(xml, "seccodes");
            this.defaultseccode = Utility.XMLExtract(xml, "defaultseccode");
        }
    }

    /// <summary>
    /// Two fields, the same names as cGMS; parse from its own fragment.
    /// </summary>
    public class cVER
    {
        public string seccodes;
        public string defaultseccode;

        public cVER(cVER source = null)
        {
            Clear();
            if (source != null)
            {
                this.seccodes = source.seccodes;
                this.defaultseccode = source.defaultseccode;
            }
        }

        public void Clear()
        {
            this.seccodes = "";
            this.defaultseccode = "";
        }

        /// <summary>
        /// Overwrites both fields from the given fragment.
        /// </summary>
        public void DeSerialize(String xml)
        {
            this.seccodes = Utility.XMLExtract(xml, "seccodes");
            this.defaultseccode = Utility.XMLExtract(xml, "defaultseccode");
        }
    }
}
