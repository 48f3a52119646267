/*
 * Loads, queries and saves a translation table: Load reads a raw File2CT record through file2CTIO
 * and copies it into Header and LanguagesDefinition, and Save copies that state back into a fresh
 * raw record before writing. The lookup overloads share one path: the string form strips an
 * optional "[n]" suffix into an order, then the four-argument form falls back to DefaultISO for an
 * unknown language and returns one of four fields. Load adds to the current dictionaries without
 * clearing them, so it expects a freshly constructed instance.
 */
using System;
using System.Collections.Generic;
using File2CFHelper.HighLevel.CT;

namespace File2CFHelper.HighLevel
{
    public partial class File2CT
    {

        /// <summary>
        /// Both start non-null from the constructor; the setters let a caller replace them, and
        /// Load and Save use whatever objects are current.
        /// </summary>
        private Header header = null;
        private LanguagesDefinition languagesDefinition = null;

        /// <summary>
        /// Selects which of a Translation's four string fields the lookups return.
        /// </summary>
        public enum TranslationItem
        {
            Description,
            ShortDescription,
            LongDescription,
            Comment
        }

        public File2CT()
        {
            header = new Header();
            languagesDefinition = new LanguagesDefinition();
        }

        public Header Header
        {
            get { return header; }
            set { header = value; }
        }

        public LanguagesDefinition LanguagesDefinition
        {
            get { return languagesDefinition; }
            set { languagesDefinition = value; }
        }

        /// <summary>
        /// Any exception from reading or copying is swallowed into false, including a duplicate
        /// language, key or order that Dictionary.Add rejects; entries added before the failure
        /// stay in place. Calling Load twice on one instance therefore fails on the first repeated
        /// language.
        /// </summary>
        public bool Load(string filename)
        {
            try
            {
                LowLevel.File2CT.File2CT file2ct = new LowLevel.File2CT.File2CT();
                LowLevel.File2CT.file2CTIO.ReadFile(filename, ref file2ct);
                return ExtractRawData(file2ct);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Unlike Load, exceptions here are not caught, so a failing write, or a null Translations
        /// or TranslationItems map reaching FillRawData, propagates to the caller.
        /// </summary>
        public bool Save(string filename)
        {
            LowLevel.File2CT.File2CT file2ct = new LowLevel.File2CT.File2CT();
            if (FillRawData(file2ct))
            {
                LowLevel.File2CT.file2CTIO.WriteFile(filename, file2ct);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Shortcut for the Description at order 0; the key is used as given, without "[n]"
        /// parsing.
        /// </summary>
        public string GetTranslation(string lang, string key)
        {
            return GetTranslation(lang, key, TranslationItem.Description, 0);
        }

        /// <summary>
        /// Splits an indexed key: for example, "Speed[2]" gives key "Speed" and order 2. A
        /// non-numeric index such as "Speed[x]" gives order 0, and "A[1][2]" uses the first
        /// brackets, giving "A" and 1. A key ending in "]" with no "[" throws
        /// ArgumentOutOfRangeException, and a null key throws NullReferenceException.
        /// </summary>
        public string GetTranslation(string lang, string key, TranslationItem item)
        {
            string ord = "0";
            if (key.EndsWith("]"))
            {
                int start = key.IndexOf('[');
                int end = key.IndexOf(']');
                ord = key.Substring(start + 1, end - start - 1);
                key = key.Substring(0, start);
            }
            int order = 0;
            // TryParse already writes 0 on failure; a value such as "-1" parses and is passed on
            // unchanged.
            if (!Int32.TryParse(ord, out order))
            {
                order = 0;
            }
            return GetTranslation(lang, key, item, order);
        }

        /// <summary>
        /// The language falls back to DefaultISO only when the requested language is missing; a key
        /// missing from a present language returns "" without trying the default. An order the key
        /// lacks throws KeyNotFoundException, and a null lang makes ContainsKey throw
        /// ArgumentNullException.
        /// </summary>
        public string GetTranslation(string lang, string key, TranslationItem item, int order)
        {
            if (!languagesDefinition.Languages.ContainsKey(lang))
            {
                lang = languagesDefinition.DefaultISO;
            }
            if (languagesDefinition.Languages.ContainsKey(lang) && languagesDefinition.Languages[lang].Keys.ContainsKey(key))
            {                
                string res = "";
                var transl = languagesDefinition.Languages[lang].Keys[key].Translations[order];
                // An item value outside the four named members leaves res as "".
                switch (item)
                {
                    case TranslationItem.Description:
                        res = transl.Description;
                        break;
                    case TranslationItem.ShortDescription:
                        res = transl.ShortDescription; 
                        break;
                    case TranslationItem.LongDescription:
                        res = transl.LongDescription;
                        break;
                    case TranslationItem.Comment:
                        res = transl.Comment;
                        break;                                             
                }
                return res;
            }
            return "";
        }

        /// <summary>
        /// Returns the order numbers stored under TranslationItems for the key, in the dictionary's
        /// enumeration order, with the same DefaultISO fallback; an unknown language or key gives
        /// an empty array, so callers can loop over the result and pass each order to
        /// GetTranslationItem.
        /// </summary>
        public int[] GetTranslationItemsIndexes(string lang, string key)
        {
            List<int> ind = new List<int>();
            if (!languagesDefinition.Languages.ContainsKey(lang))
            {
                lang = languagesDefinition.DefaultISO;
            }
            if (languagesDefinition.Languages.ContainsKey(lang) && languagesDefinition.Languages[lang].Keys.ContainsKey(key))
            {
                if (languagesDefinition.Languages[lang].Keys[key].TranslationItems != null)
                {
                    ind.AddRange(languagesDefinition.Languages[lang].Keys[key].TranslationItems.Keys);
                }
            }
            return ind.ToArray();
        }

        /// <summary>
        /// Same shortcut as GetTranslation(lang, key), but reads the TranslationItems map.
        /// </summary>
        public string GetTranslationItem(string lang, string key)
        {
            return GetTranslationItem(lang, key, TranslationItem.Description, 0);
        }

        /// <summary>
        /// Same "[n]" suffix parsing as GetTranslation, with the same order 0 fallback and the same
        /// exceptions on malformed or null keys.
        /// </summary>
        public string GetTranslationItem(string lang, string key, TranslationItem item)
        {
            string ord = "0";
            if (key.EndsWith("]"))
            {
                int start = key.IndexOf('[');
                int end = key.IndexOf(']');
                ord = key.Substring(start + 1, end - start - 1);
                key = key.Substring(0, start);
            }
            int order = 0;
            if (!Int32.TryParse(ord, out order))
            {
                order = 0;
            }
            return GetTranslationItem(lang, key, item, order);
        }

        /// <summary>
        /// Mirrors the four-argument GetTranslation except that the order is looked up in
        /// TranslationItems; a key present in Translations but lacking this order in
        /// TranslationItems throws KeyNotFoundException.
        /// </summary>
        public string GetTranslationItem(string lang, string key, TranslationItem item, int order)
        {
            if (!languagesDefinition.Languages.ContainsKey(lang))
            {
                lang = languagesDefinition.DefaultISO;
            }
            if (languagesDefinition.Languages.ContainsKey(lang) && languagesDefinition.Languages[lang].Keys.ContainsKey(key))
            {
                string res = "";
                var transl = languagesDefinition.Languages[lang].Keys[key].TranslationItems[order];
                switch (item)
                {
                    case TranslationItem.Description:
                        res = transl.Description;
                        break;
                    case TranslationItem.ShortDescription:
                        res = transl.ShortDescription;
                        break;
                    case TranslationItem.LongDescription:
                        res = transl.LongDescription;
                        break;
                    case TranslationItem.Comment:
                        res = transl.Comment;
                        break;
                }
                return res;
            }
            return "";
        }


        /// <summary>
        /// Copies a raw record into the current objects, keeping the existing header and default
        /// ISO when those raw parts are null. Every entry goes in through Dictionary.Add, so a
        /// repeated ISO name, a repeated key name within a language or a repeated order within a
        /// key throws ArgumentException, and a null ISO or key name throws ArgumentNullException;
        /// Load turns both into false.
        /// </summary>
        private bool ExtractRawData(LowLevel.File2CT.File2CT file2ct)
        {            
            if (file2ct.HEADER != null)
            {
                header.SchemaVersion = file2ct.HEADER.SCHEMA_VERSION;
                header.Generator = file2ct.HEADER.GENERATOR;
            }
            if (file2ct.LANGUAGES_DEFINITION != null)
            {
                // Copied even when the raw value is null; in that case later lookups for an
                // unknown language call ContainsKey(null) and throw.
                languagesDefinition.DefaultISO = file2ct.LANGUAGES_DEFINITION.ISO_NAME_DEFAULT;
            }
            if (file2ct.LANGUAGES_DEFINITION != null && file2ct.LANGUAGES_DEFINITION.LANGUAGES != null)
            {
                foreach (var la in file2ct.LANGUAGES_DEFINITION.LANGUAGES)
                {
                    Language l = new Language(la.ISO_NAME);
                    languagesDefinition.Languages.Add(l.ISOName, l);
                    if (la.LANGUAGE_DESCRIPTION_KEYS != null)
                    {
                        foreach (var de in la.LANGUAGE_DESCRIPTION_KEYS)
                        {                            
                            Key k = new Key(de.NAME);
                            languagesDefinition.Languages[l.ISOName].Keys.Add(k.Name, k);
                            if (de.TRANSLATIONS != null)
                            {
                                foreach (var tr in de.TRANSLATIONS)
                                {
                                    // Order is passed to the constructor and assigned again; it
                                    // also becomes the dictionary key, so raw ORDER values must be
                                    // unique within a key.
                                    Translation t = new Translation(tr.ORDER);
                                    t.Comment = tr.COMMENT;
                                    t.Description = tr.DESCRIPTION;
                                    t.LongDescription = tr.LONG_DESCRIPTION;
                                    t.ShortDescription = tr.SHORT_DESCRIPTION;
                                    t.Order = tr.ORDER;
                                    languagesDefinition.Languages[l.ISOName].Keys[k.Name].Translations.Add(t.Order, t);
                                }
                            }
                            if (de.TRANSLATION_ITEMS != null)
                            {
                                foreach (var tri in de.TRANSLATION_ITEMS)
                                {
                                    // Same copy as for translations, but into the separate
                                    // TranslationItems map; one order may appear in both maps
                                    // without conflict.
                                    Translation t = new Translation(tri.ORDER);
                                    t.Comment = tri.COMMENT;
                                    t.Description = tri.DESCRIPTION;
                                    t.LongDescription = tri.LONG_DESCRIPTION;
                                    t.ShortDescription = tri.SHORT_DESCRIPTION;
                                    t.Order = tri.ORDER;
                                    languagesDefinition.Languages[l.ISOName].Keys[k.Name].TranslationItems.Add(t.Order, t);
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the raw header and languages from scratch, replacing whatever the passed record
        /// held. Arrays are sized to each dictionary's Count and filled with the running indices l,
        /// k and t in enumeration order. Example: one language with one key holding orders 0 and 2
        /// gives LANGUAGES of length 1, LANGUAGE_DESCRIPTION_KEYS of length 1, and TRANSLATIONS of
        /// length 2 carrying ORDER 0 and 2.
        /// </summary>
        private bool FillRawData(LowLevel.File2CT.File2CT file2ct)
        {            
            file2ct.HEADER = new LowLevel.File2CT.Header();
            file2ct.HEADER.SCHEMA_VERSION = header.SchemaVersion;
            file2ct.HEADER.GENERATOR = header.Generator;
            file2ct.LANGUAGES_DEFINITION = new LowLevel.File2CT.LANGUAGES_DEFINITION();
            file2ct.LANGUAGES_DEFINITION.ISO_NAME_DEFAULT = languagesDefinition.DefaultISO;
            file2ct.LANGUAGES_DEFINITION.LANGUAGES = new LowLevel.File2CT.LANGUAGE[languagesDefinition.Languages.Count];
            int l = 0;
            foreach(var la in languagesDefinition.Languages.Values )
            {
                file2ct.LANGUAGES_DEFINITION.LANGUAGES[l] = new LowLevel.File2CT.LANGUAGE();
                file2ct.LANGUAGES_DEFINITION.LANGUAGES[l].ISO_NAME = la.ISOName;
                file2ct.LANGUAGES_DEFINITION.LANGUAGES[l].LANGUAGE_DESCRIPTION_KEYS = new LowLevel.File2CT.LANGUAGE_DESCRIPTION_KEY[la.Keys.Count];
                int k = 0;
                foreach (var de in la.Keys.Values )
                {
                    file2ct.LANGUAGES_DEFINITION.LANGUAGES[l].LANGUAGE_DESCRIPTION_KEYS[k] = new LowLevel.File2CT.LANGUAGE_DESCRIPTION_KEY();
                    file2ct.LANGUAGES_DEFINITION.LANGUAGES[l].LANGUAGE_DESCRIPTION_KEYS[k].NAME = de.Name;
                    file2ct.LANGUAGES_DEFINITION.LANGUAGES[l].LANGUAGE_DESCRIPTION_KEYS[k].TRANSLATIONS = new LowLevel.File2CT.TRANSLATION[de.Translations.Count];
                    int t = 0;
                    foreach (var tr in de.Translations.Values)
                    {
                        file2ct.LANGUAGES_DEFINITION.LANGUAGES[l].LANGUAGE_DESCRIPTION_KEYS[k].TRANSLATIONS[t] = new LowLevel.File2CT.TRANSLATION();
                        file2ct.LANGUAGES_DEFINITION.LANGUAGES[l].LANGUAGE_DESCRIPTION_KEYS[k].TRANSLATIONS[t].COMMENT = tr.Comment;
                        file2ct.LANGUAGES_DEFINITION.LANGUAGES[l].LANGUAGE_DESCRIPTION_KEYS[k].TRANSLATIONS[t].DESCRIPTION = tr.Description;
                        file2ct.LANGUAGES_DEFINITION.LANGUAGES[l].LANGUAGE_DESCRIPTION_KEYS[k].TRANSLATIONS[t].LONG_DESCRIPTION = tr.LongDescription;
                        file2ct.LANGUAGES_DEFINITION.LANGUAGES[l].LANGUAGE_DESCRIPTION_KEYS[k].TRANSLATIONS[t].SHORT_DESCRIPTION = tr.ShortDescription;
                        // ORDER is written explicitly, so Load rebuilds the same dictionary keys
                        // even though array positions are simply 0, 1, 2.
                        file2ct.LANGUAGES_DEFINITION.LANGUAGES[l].LANGUAGE_DESCRIPTION_KEYS[k].TRANSLATIONS[t].ORDER = tr.Order;
                        t++;
                    }
                    // Empty maps become zero-length arrays rather than null, which Load iterates
                    // without adding anything.
                    file2ct.LANGUAGES_DEFINITION.LANGUAGES[l].LANGUAGE_DESCRIPTION_KEYS[k].TRANSLATION_ITEMS = new LowLevel.File2CT.TRANSLATION[de.TranslationItems.Count];
                    // t is reused from the translations loop and must restart at 0; otherwise the
                    // first item would be written past the end of the new array.
                    t = 0;
                    foreach (var tr in de.TranslationItems.Values)
                    {
                        file2ct.LANGUAGES_DEFINITION.LANGUAGES[l].LANGUAGE_DESCRIPTION_KEYS[k].TRANSLATION_ITEMS[t] = new LowLevel.File2CT.TRANSLATION();
                        file2ct.LANGUAGES_DEFINITION.LANGUAGES[l].LANGUAGE_DESCRIPTION_KEYS[k].TRANSLATION_ITEMS[t].COMMENT = tr.Comment;
                        file2ct.LANGUAGES_DEFINITION.LANGUAGES[l].LANGUAGE_DESCRIPTION_KEYS[k].TRANSLATION_ITEMS[t].DESCRIPTION = tr.Description;
                        file2ct.LANGUAGES_DEFINITION.LANGUAGES[l].LANGUAGE_DESCRIPTION_KEYS[k].TRANSLATION_ITEMS[t].LONG_DESCRIPTION = tr.LongDescription;
                        file2ct.LANGUAGES_DEFINITION.LANGUAGES[l].LANGUAGE_DESCRIPTION_KEYS[k].TRANSLATION_ITEMS[t].SHORT_DESCRIPTION = tr.ShortDescription;
                        file2ct.LANGUAGES_DEFINITION.LANGUAGES[l].LANGUAGE_DESCRIPTION_KEYS[k].TRANSLATION_ITEMS[t].ORDER = tr.Order;
                        t++;
                    }
                    k++;
                }
                l++;
            }            
            // Always true, so Save writes whenever no exception is thrown.
            return true;
        }
    }
}
