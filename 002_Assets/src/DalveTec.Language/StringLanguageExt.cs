/*
 * Lets a language id string fetch its text by passing itself unchanged to
 * LanguageManager.GetLanguage.
 */
namespace DalveTec.Language
{
    public static class StringLanguageExt
    {
        /// <summary>
        /// 以自身为语言 id 取当前语言的文本
        /// </summary>
        public static string GetLanguage(this string languageId)
        {
            return LanguageManager.GetLanguage(languageId);
        }
    }
}
