/*
 * Looks up localized text by id in LanguageConfig and can fill in format parameters. The language
 * is fixed to eng by a get-only property, so the en column is returned.
 */
using Config;
using UnityEngine;

namespace DalveTec.Language
{
    
    public static class LanguageManager
    {
        public enum Langauage
        {
            eng = 1,
            zh = 2,
            ja = 3,
            fr = 4,
            ru = 5,
            ar = 6,
            de = 7
        }

        public static Langauage CurrentLanguage { get; } = Langauage.eng;
        public static string GetLanguage(string id, params object[] param) => GetLanguage(id, true, param);
        public static string GetLanguage(string id, bool showErrorIfNotFound = true, params object[] param)
        {
            if (!string.IsNullOrEmpty(id)) id = id.Trim();
            var config = LanguageConfig.FindConfigByid(id);
            if (config == null)
            {
                if (showErrorIfNotFound) Debug.LogError($"找不到语言,id:`{id}`");
                
                // A missing id yields null, which is logged unless showErrorIfNotFound is false.
                return null;
            }

            // Literal backslash-n pairs in the config text become real line breaks.
            var result = (CurrentLanguage == Langauage.zh ? config.zh : config.en).Replace("\\n", "\n");
            // Formatting runs only when parameters are given, so braces in text looked up without
            // parameters are left as they are.
            if (param.Length > 0)
            {
                result = string.Format(result, param);
            }
            return result;
        }
    }
}
