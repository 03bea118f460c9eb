/*
 * Holds string key/value pairs whose keys must pass allowed and forbidden name lists, and can
 * write the kept pairs as XML fragments. The lists come from delegate factories given to the
 * constructor or to SetRules; RefreshRules rebuilds them and empties Values and Errors. Add maps
 * each key to the spelling found in the lists through FixKeyCase, checks it with ValidateKey, and
 * records failures in Errors. Load(Dictionary) runs Add over many pairs. Load(bool) and Save read
 * and write name lists in an XML file beside the assembly, in a section named after the runtime
 * type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace TaldeTo
{
    /// <summary>
    /// Supplies a new list of key names each time the rules are refreshed.
    /// </summary>
    public delegate List<string> delKeyNameFactory();
    public class ValidatedDictionary
    {
        delKeyNameFactory delSavedAllowedKeyFactory;
        delKeyNameFactory delSavedForbiddenKeyFactory;
        /// <summary>
        /// When true, names in neither list are accepted as given; forbidden names are still
        /// refused.
        /// </summary>
        bool AllowUnforbiddenKeys;
        protected List<string> AllowedKeys = null;
        protected List<string> ForbiddenKeys = null;
        public Dictionary<string, string> Values;
        public List<string> Errors;

        /// <summary>
        /// Values and Errors must exist before RefreshRules runs, because it ends by clearing both.
        /// </summary>
        public ValidatedDictionary(delKeyNameFactory allowedkeyfactory = null, delKeyNameFactory forbiddenkeyfactory = null, bool allowunforbiddenkeys = false)
        {
            AllowUnforbiddenKeys = allowunforbiddenkeys;
            delSavedAllowedKeyFactory = allowedkeyfactory;
            delSavedForbiddenKeyFactory = forbiddenkeyfactory;
            Values = new Dictionary<string, string>();
            Errors = new List<string>();
            RefreshRules();
        }


        /// <summary>
        /// The file is FieldDefinitions.cfg, in the directory of the executing assembly.
        /// </summary>
        public static string FieldList_FileName()
        {
            var exePath = Path.GetDirectoryName(Path.GetFullPath(Assembly.GetExecutingAssembly().Location));
            string configFile = exePath + @"\FieldDefinitions.cfg";
            return configFile;
        }
        /// <summary>
        /// Replaces the in-memory allowed or forbidden list with the names in the file. The list is
        /// cleared first, so a missing file or section leaves it empty and returns false. True
        /// means the section was found, even if it holds no fields. The layout is FieldDefinitions,
        /// then a section such as Order_Allowed for a type named Order, then Fields with one field
        /// element per name.
        /// </summary>
        public bool Load(bool allowed)
        {
            var configFile = FieldList_FileName();
            bool ret = false;
            if (allowed)
            {
                AllowedKeys.Clear();
            }
            else {
                ForbiddenKeys.Clear();
            }
            // GetType() gives the runtime type, so each subclass reads its own section.
            var section = GetType().Name + (allowed ? "_Allowed" : "_Forbidden");
            var main = "FieldDefinitions";
            if (File.Exists(configFile))
            {
                var doc = new XmlDocument();
                // With no resolver set, external entities and DTD references are not resolved
                // while loading.
                doc.XmlResolver = null;
                doc.Load(configFile);
                if (doc.GetElementsByTagName(main).Count > 0)
                {
                    var node = doc.SelectSingleNode(main);
                    if (node != null)
                    {
                        var newnode = node.SelectSingleNode(section);
                        if (newnode != null)
                        {
                            ret = true;
                            var topicNodes = newnode.SelectNodes("Fields/field");
                            foreach (XmlNode topicNode in topicNodes)
                            {
                                if (allowed)
                                {
                                    AllowedKeys.Add(topicNode.InnerText);
                                }
                                else
                                {
                                    ForbiddenKeys.Add(topicNode.InnerText);
                                }
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Writes the names as this type's section, replacing any old copy and keeping the file's
        /// other sections. The in-memory lists are not changed; Load(bool) picks the new names up.
        /// </summary>
        public void Save(bool allowed, List<string> fields)
        {
            var configFile = FieldList_FileName();
            var main = "FieldDefinitions";
            var section = GetType().Name + (allowed ? "_Allowed" : "_Forbidden");
            var doc = new XmlDocument();
            doc.XmlResolver = null;
            if (File.Exists(configFile))
            {
                doc.Load(configFile);
                if (doc.GetElementsByTagName(main).Count > 0)
                {
                    var node = doc.SelectSingleNode(main);
                    if (node != null)
                    {
                        var oldnode = node.SelectSingleNode(section);
                        if (oldnode != null)
                        {
                            node.RemoveChild(oldnode);
                        }
                    }
                }
            }

            // A new or empty document gets an XML declaration before the root element is added.
            if (doc.DocumentElement == null)
            {
                var decl = doc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
                doc.AppendChild(decl);
            }
            // The root is created when missing, so a first save produces a file with one root
            // holding one section.
            if (doc.GetElementsByTagName(main).Count == 0)
            {
                var node = doc.CreateNode(XmlNodeType.Element, main, ""); doc.AppendChild(node);
            }
            var den = doc.SelectSingleNode(main);
            if (den != null)
            {
                //Section
                var sec = doc.CreateElement(section);
                // Items
                var items = doc.CreateElement("Fields");
                foreach (var k in fields)
                {
                    var record = "field";
                    var rec = doc.CreateElement(record);
                    rec.InnerText = k;
                    items.AppendChild(rec);
                }
                sec.AppendChild(items);
                den.AppendChild(sec);
            }
            doc.Save(configFile);
        }
        /// <summary>
        /// Changing the rules also discards every stored value and error, since RefreshRules ends
        /// with Clear.
        /// </summary>
        public void SetRules(delKeyNameFactory allowedkeyfactory, delKeyNameFactory forbiddenkeyfactory = null, bool allowunforbiddenkeys = false)
        {
            AllowUnforbiddenKeys = allowunforbiddenkeys;
            delSavedAllowedKeyFactory = allowedkeyfactory;
            delSavedForbiddenKeyFactory = forbiddenkeyfactory;
            RefreshRules();
        }
        public void RefreshRules()
        {
            if (AllowedKeys != null)
            {
                AllowedKeys.Clear();
            }
            if (ForbiddenKeys != null)
            {
                ForbiddenKeys.Clear();
            }
            // Each factory is called again; a null factory gives an empty list. With both lists
            // empty and AllowUnforbiddenKeys false, every key is refused.
            AllowedKeys = (delSavedAllowedKeyFactory != null ? delSavedAllowedKeyFactory() : new List<string>());
            ForbiddenKeys = (delSavedForbiddenKeyFactory != null ? delSavedForbiddenKeyFactory() : new List<string>());
            Clear();
        }
        /// <summary>
        /// Every pair is tried even after one fails. Failures collect in Errors and, unless
        /// suppressed, are thrown together as one exception joined with "; ". Pairs that passed
        /// stay in Values. Errors is cleared here but not by Add.
        /// </summary>
        public bool Load(Dictionary<string, string> values, bool suppress_exceptions = false)
        {
            bool success = false;
            Errors.Clear();
            if (values != null)
            {
                success = true;
                foreach (var key in values.Keys)
                {
                    if (!Add(key, values[key], true))
                    {
                        success = false;
                    }
                }
            }
            else
            {
                Errors.Add("Error During Load() : provided values list is null");
            }
            if (!success && !suppress_exceptions)
            {
                throw new Exception(string.Join("; ", Errors));
            }
            return success;
        }
        /// <summary>
        /// The key is stored under its listed spelling: with "Amount" allowed, Add("amount ", "5")
        /// sets Values["Amount"]. A key already present is overwritten, and a null key counts as
        /// empty.
        /// </summary>
        public bool Add(string key, string value, bool suppress_exceptions = false)
        {
            bool success = false;
            var keyfixed = FixKeyCase(key ?? "");
            if (ValidateKey(keyfixed))
            {
                success = true;
                if (Values.Keys.Contains(keyfixed))
                {
                    Values[keyfixed] = value;
                }
                else
                {
                    Values.Add(keyfixed, value);
                }
            }
            else
            {
                // The message shows the key and value as passed in, before the case fix.
                var message = "Error During Add(" + key + ", " + value + ") : Invalid Key";
                Errors.Add(message);
                if (!suppress_exceptions)
                {
                    throw new Exception(message);
                }
            }
            return success;
        }
        public void Clear()
        {
            Values.Clear();
            Errors.Clear();
        }
        /// <summary>
        /// Compares trimmed, upper-cased keys and returns the value of the last match. With no
        /// match it returns an empty string, which looks the same as a stored empty value.
        /// </summary>
        public string CaseInsensativeFind(string key)
        {
            string ret = "";
            foreach (string k in Values.Keys)
            {
                if (k.Trim().ToUpper() == key.Trim().ToUpper())
                {
                    ret = Values[k];
                }
            }
            return ret;
        }
        /// <summary>
        /// Searches AllowedKeys, then ForbiddenKeys, and within a list the last match wins. A
        /// forbidden name still gets its listed spelling, so that ValidateKey can refuse it. An
        /// unlisted key is kept as given only when AllowUnforbiddenKeys is true; otherwise the
        /// result is empty.
        /// </summary>
        private string FixKeyCase(string key)
        {
            string cannonic = "";
            if (AllowedKeys != null)
            {
                foreach (string k in AllowedKeys)
                {
                    if (k.Trim().ToUpper() == key.Trim().ToUpper())
                    {
                        cannonic = k;
                    }
                }
            }
            if (cannonic == "" && ForbiddenKeys != null)
            {
                foreach (string k in ForbiddenKeys)
                {
                    if (k.Trim().ToUpper() == key.Trim().ToUpper())
                    {
                        cannonic = k;
                    }
                }
            }
            if (cannonic == "" && AllowUnforbiddenKeys)
            {
                cannonic = key;
            }
            return cannonic;
        }
        /// <summary>
        /// Forbidden beats allowed: a name in both lists is refused, even when AllowUnforbiddenKeys
        /// is true.
        /// </summary>
        private bool ValidateKey(string key)
        {
            bool ret = AllowUnforbiddenKeys;
            if (AllowedKeys != null)
            {
                foreach (string k in AllowedKeys)
                {
                    if (k.Trim().ToUpper() == key.Trim().ToUpper())
                    {
                        ret = true;
                    }
                }
            }
            if (ret && ForbiddenKeys != null)
            {
                foreach (string k in ForbiddenKeys)
                {
                    if (k.Trim().ToUpper() == key.Trim().ToUpper())
                    {
                        ret = false;
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Null, empty and whitespace values are left out. The rest are URL-encoded through
        /// Utility.UrlEncode, wrapped by Utility.optionalxml, and joined in the dictionary's
        /// enumeration order. An empty dictionary gives an empty string.
        /// </summary>
        public string AsXML(List<string> Fields2Skip = null)
        {
            string resultxml = "";
            if (Values.Keys.Count > 0)
            {
                foreach (string key in Values.Keys)
                {
                    // Keys found in Fields2Skip are left out; with no list every key is written.
                    bool skip = true;
                    if (Fields2Skip != null)
                    {
                        foreach (string f in Fields2Skip)
                        {
                            if (key.Trim().ToUpper() == f.Trim().ToUpper())
                            { skip = false; }
                        }
                    }
                    if (skip)
                    {
                        if (!string.IsNullOrWhiteSpace(Values[key]))
                        {
                            resultxml += Utility.optionalxml(key, Utility.UrlEncode(Values[key]));
                        }
                    }
                }
            }
            return resultxml;
        }
    }
}
