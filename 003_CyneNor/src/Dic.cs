/*
 * Turns interface text codes into the current language, using a tab-separated table that is loaded
 * on first use. The first call to Get, HasLang or the language lookup builds one shared map from
 * language code to a map of code to text. It reads the main file and then the override file, so
 * override rows replace main rows. The language chosen is the set override, else the thread
 * culture's two-letter code if that column exists, else English.
 */
using CyneNor.Server.IO;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using File = System.IO.File;

namespace CyneNor
{


    public static class Dic
    {
        #region Public members

        /// <summary>
        /// When not blank, this wins over culture detection even if the file has no column for it,
        /// and Get then returns the bare code.
        /// </summary>
        public static string LangOverided { get; set; }

        public static string Lang {
            get 
            {
                if (!string.IsNullOrWhiteSpace(LangOverided))
                {
                    return LangOverided;
                }
                LoadIfNeeded();

                if (_dictionnaries == null)
                {
                    return DefaultLang;
                }    
                

                // Example: a thread culture of fr-FR gives "fr"; if the header row has no fr
                // column, the lookup falls back to "en".
                var l = LangAutoDetect;
                if (!_dictionnaries.ContainsKey(l)) 
                {
                    l = DefaultLang;
                }
                return l;
            }
        }

        public static string LangAutoDetect {
            get
            {
                return System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName;
            }
        }

        public static bool Exist {
            get 
            {
                return File.Exists(TranslationsFilePath);
            }
        }

        public static string Get(string code, string valueIfNotFound = null)
        {
            LoadIfNeeded();

            // While the main file is missing the map stays null, so the code itself is shown
            // instead of text.
            if (_dictionnaries == null) return code;

            if (!_dictionnaries.ContainsKey(Lang)) return code;

            string value;

            if (_dictionnaries[Lang].TryGetValue(code, out value)) return value;

            // An unknown code in a known language yields the caller's fallback or a visible
            // marker, while an unknown language (checked above) yields the bare code.
            return valueIfNotFound ?? "*** NOT FOUND " + code + " ***";        
        }

        public static bool HasLang(string lang)
        {
            LoadIfNeeded();

            return _dictionnaries != null && _dictionnaries.ContainsKey(lang);
        }

        #endregion

        #region Private members

        private static Dictionary<string, Dictionary<string, string>>  _dictionnaries;
        private static volatile bool _loaded;
        private const string DicLocker = "DicLocker";
        private const string DefaultLang = "en";
        private const string TranslationsFilePath = "Resources/translation.txt";
        private const string TranslationsFilePathOverride = "Resources/translation-override.txt";

        private static void LoadIfNeeded() 
        {
            // try to load if needed 
            if (!_loaded)
            {
                // The lock lets only one thread build the map; because the map stays null when the
                // file is missing, every later call checks for the file again.
                lock (Dic.DicLocker)
                {
                    //another thread or process potentialy initialized 
                    if (_dictionnaries != null) return;

                    //no file no init 
                    if (!File.Exists(TranslationsFilePath)) return;

                    //Init
                    Stopwatch sw = new Stopwatch();
                    sw.Start();
                    // Language codes are matched without regard to case, so a header "EN" and a
                    // culture "en" meet.
                    _dictionnaries = new Dictionary<string, Dictionary<string, string>>(StringComparer.CurrentCultureIgnoreCase);

                    using (FileStream fs = File.Open(TranslationsFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (StreamReader sr = new StreamReader(fs, true))
                    {
                        ImportFile(sr);
                    }

                    // Read second so that each code it contains replaces the main file's entries
                    // for that code.
                    if (File.Exists(TranslationsFilePathOverride))
                    {                  
                        using (FileStream fs = File.Open(TranslationsFilePathOverride, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        using (StreamReader sr = new StreamReader(fs, true))
                        {
                            ImportFile(sr);
                        }
                    }
                    _loaded = true;
                }
            }
        }

        /// <summary>
        /// read a file and load dictionnaries
        /// </summary>
        /// <param name="textReader">Reader of the file</param>
        private static void ImportFile(TextReader textReader)
        {
            CsvReader csvReader = new CsvReader(textReader, true, '\t');
            csvReader.SupportsMultiline = false;

            // Each header names the language its column holds; column 0 is the text code and
            // column 1 is never read.
            List<string> langCodes = new List<string>(csvReader.GetFieldHeaders());

            while (csvReader.ReadNextRecord())
            {
                // Rows with fewer than three fields hold no translation column and are skipped.
                if (csvReader.FieldCount >= 3)
                {
                    string code = csvReader[0];

                    // If no code, ignore 
                    if (String.IsNullOrWhiteSpace(code)) continue;

                    // Reset per row and filled only when the en column is reached, so blank cells
                    // to the right of en get its text, while blank cells to its left get null; for
                    // headers code, note, en, fr, the row Bye, x, Bye, (blank) stores Bye under
                    // fr.
                    String defaultVal = null;

                    //start at index 2 cause default toke value is at index 2.
                    for (int i = 2; i < csvReader.FieldCount && i < langCodes.Count; i++)
                    {
                        string value = csvReader[i];
                        string langCode = langCodes[i];
     
                        if (String.IsNullOrWhiteSpace(langCode)) continue;		

                        if (langCode.Equals(DefaultLang, StringComparison.CurrentCultureIgnoreCase))
                        {
                            // store value for default lang, cause the value can be reused in an other langs 
                            defaultVal = value;
                        }
                        else if(String.IsNullOrWhiteSpace(value))
                        {
                            // if value not found in le specific lang dic, use default value
                            value = defaultVal;
                        }

                        Dictionary<string, string> dic;
                        if (!_dictionnaries.TryGetValue(langCode, out dic))
                        {
                            dic = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
                            _dictionnaries.Add(langCode, dic);
                        }

                        // Adds or overwrites, so a later row with the same code (compared
                        // case-insensitively), including one from the override file, wins even
                        // when its cell is blank.
                        if (!dic.ContainsKey(code))
                        {
                            dic.Add(code, value);
                        }
                        else
                        {
                            dic[code] = value;
                        }
                    }
                }
            }
        }
        #endregion

    }
}
