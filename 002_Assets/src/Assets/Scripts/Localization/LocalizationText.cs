/*
 * Loads a tab-separated table from Resources and returns text for the current language. Each row
 * holds a key and one cell per language, in the column order the header names. Initialize chooses
 * the saved language or the device's, falling back to English when the table has no column for it;
 * the static constructor's handler saves every change to PlayerPrefs. GetText loads the table on
 * demand and returns the key itself when no translation is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Extentions;
using UnityEngine;
using PlayerPrefs = Assets.Scripts.Services.PlayerPrefs;

namespace Assets.Scripts.Localization
{
    public static class LocalizationText
    {
        private const string TableName = "Localization";
        private const string LanguageKey = "Language";

        private static readonly Observable<SystemLanguage> _language = new Observable<SystemLanguage>(SystemLanguage.English);

        private static Dictionary<string, string[]> _texts;
        private static List<SystemLanguage> _languages;

        static LocalizationText()
        {
            // Saves each language change under LanguageKey.
            _language.Changed += language => PlayerPrefs.SetString(LanguageKey, language.ToString());
        }

        public static Observable<SystemLanguage> Language
        {
            get { return _language; }
        }

        public static void Initialize()
        {
            LoadTable();

            var language = (SystemLanguage) Enum.Parse(typeof(SystemLanguage),
                PlayerPrefs.GetString(LanguageKey, Application.systemLanguage.ToString()));
            Language.Value = _languages.Contains(language) ? language : SystemLanguage.English;
        }

        public static string GetText(string key)
        {
            if (_texts == null)
            {
                LoadTable();
            }

            string[] row;
            // IndexOf gives -1 when the current language has no column.
            var column = _languages.IndexOf(Language.Value);
            // Falls back to the key when the key is null or unknown, when the language has no
            // column, or when the row is short or the cell empty. Example: header
            // "Key\tEnglish\tFrench" and row "menu_play\tPlay\t" give cells ["Play", ""], so
            // French (column 1) returns "menu_play".
            if (key != null && column >= 0 && _texts.TryGetValue(key, out row) && column < row.Length && row[column] != string.Empty)
            {
                return row[column];
            }

            return key;
        }

        private static void LoadTable()
        {
            // Splits on '\n' and trims '\r' from each line, so both LF and CRLF files parse.
            var lines = Resources.Load<TextAsset>(TableName).text.Split('\n');
            var header = lines[0].TrimEnd('\r').Split('\t');

            // Every header cell after the first must be a SystemLanguage name, or Enum.Parse
            // throws.
            _languages = header.Skip(1).Select(name => (SystemLanguage) Enum.Parse(typeof(SystemLanguage), name)).ToList();
            _texts = new Dictionary<string, string[]>();
            for (var i = 1; i < lines.Length; i++)
            {
                var cells = lines[i].TrimEnd('\r').Split('\t');
                // Blank lines, such as a trailing newline, are skipped, and a repeated key keeps
                // its later row.
                if (cells[0] != string.Empty)
                {
                    _texts[cells[0]] = cells.Skip(1).ToArray();
                }
            }
        }
    }
}
