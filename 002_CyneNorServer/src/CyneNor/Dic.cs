/*
 * Translates text codes into the current language from a tab-separated file whose header row names
 * a language per column from the third column on. Both files are read once, lazily and under a
 * lock, into one case-insensitive dictionary per language; the override file is read second, so
 * its rows replace matching keys. The language is LangOverided if set, else the thread culture's
 * two-letter code when that language was loaded, else "en".
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using CyneNorServer.IO;


namespace CyneNor
{
    public static class Dic
    {
        private const string DicLocker = "DicLocker";
        private const string DefaultLang = "en";
        private static Dictionary<string, Dictionary<string, string>> _dictionnaries;
        private static volatile bool _loaded;
        private const string TranslationsFilePath = "Resources/translation.txt";
        private const string TranslationsFilePathOverride = "Resources/translation-override.txt";

        public static string LangOverided { get; set; }

        private static string Lang
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(LangOverided))
                    return LangOverided;

                LoadIfNeeded();

                if (_dictionnaries == null)
                    return DefaultLang;

                // For example a thread in fr-FR gives "fr", used only when a fr column was loaded.
                var currentLang = LangAutoDetect;
                if (!_dictionnaries.ContainsKey(currentLang))
                    currentLang = DefaultLang;

                return currentLang;
            }
        }

        public static string LangAutoDetect { get { return Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName; } }

        public static bool Exist
        {
            get
            {
                return File.Exists(TranslationsFilePath);
            }
        }

        private static void LoadIfNeeded()
        {
            // Double-checked: the volatile flag skips the lock once loaded, and the second check
            // stops two threads that both waited on the lock from loading twice.
            if (!_loaded)
            {
                lock (DicLocker)
                {
                    if (!_loaded)
                    {
                        // Returns without setting _loaded, so each later call checks for the file
                        // again and _dictionnaries stays null.
                        if (!File.Exists(TranslationsFilePath))
                            return;

                        var watch = new Stopwatch();
                        watch.Start();
                        _dictionnaries = new Dictionary<string, Dictionary<string, string>>(StringComparer.CurrentCultureIgnoreCase);
                        using (var fs = File.Open(TranslationsFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            using (var reader = new StreamReader(fs, true))
                            {
                                ImportFile(reader);
                            }
                        }

                        //Override
                        if (File.Exists(TranslationsFilePathOverride))
                        {
                            using (var fs = File.Open(TranslationsFilePathOverride, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                using (var reader = new StreamReader(fs, true))
                                {
                                    ImportFile(reader);
                                }
                            }
                        }
                        _loaded = true;
                    }
                }
            }
        }

        private static void ImportFile(TextReader textReader)
        {
            var csv = new CsvReader(textReader, true, '\t');
            csv.SupportsMultiline = false;
            var headers = new List<string>(csv.GetFieldHeaders());
            while (csv.ReadNextRecord())
            {
                // Rows need at least three fields; column 0 is the key, and column 1 is never read
                // since values start at column 2.
                if (csv.FieldCount >= 3)
                {
                    var key = csv[0];
                    if (!string.IsNullOrWhiteSpace(key))
                    {
                        // A blank cell takes the en value only when the en column comes earlier in
                        // the same row; otherwise it is stored as null.
                        string defaultVal = null;
                        for (var i = 2; i < csv.FieldCount && i < headers.Count; i++)
                        {
                            var value = csv[i];
                            var langCode = headers[i];
                            if (!string.IsNullOrWhiteSpace(langCode))
                            {
                                if (langCode.Equals(DefaultLang, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    defaultVal = value;
                                }
                                else if (string.IsNullOrWhiteSpace(value))
                                {
                                    value = defaultVal;
                                }

                                Dictionary<string, string> dic;
                                if (!_dictionnaries.TryGetValue(langCode, out dic))
                                {
                                    dic = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
                                    _dictionnaries.Add(langCode, dic);
                                }
                                // Later rows and the override file overwrite earlier values for
                                // the same key and language.
                                if (!dic.ContainsKey(key))
                                    dic.Add(key, value);
                                else
                                    dic[key] = value;
                            }
                        }


                    }
                }
            }

        }

        public static string Get(string code, string valueIfNotFound = null)
        {
            LoadIfNeeded();
            // With no translation file every code is returned untranslated.
            if (_dictionnaries == null)
                return code;

            // Reached when LangOverided names a language absent from the file, or when no en
            // column exists; the code is returned as is.
            if (!_dictionnaries.ContainsKey(Lang))
                return code;

            string value;
            if (!_dictionnaries[Lang].TryGetValue(code, out value))
                value = valueIfNotFound ?? string.Format("*** NOT FOUND {0} ***", code);

            return value;
        }



        public static bool HasLang(string lang)
        {
            LoadIfNeeded();
            // Matching is case-insensitive, so "EN" and "en" both count.
            return _dictionnaries != null && _dictionnaries.ContainsKey(lang);
        }


    }
}
