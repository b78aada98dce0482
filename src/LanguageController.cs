/*
 * Supplies UI strings in two languages: GetString looks up a code in a fixed table and returns
 * Russian or English text based on the device's system language.
 */
using UnityEngine;

public class LanguageController
{
    /// <summary>
    /// Each val array holds the Russian text at index 0 and the English text at index 1.
    /// </summary>
    public static Trans[] translations = {
        new Trans("unity_failed", new string[] { "Не удалось загрузить видео. Проверьте соединение с интернетом", "Failed to load the video. Check internet connection" }),
        new Trans("record_failed", new string[] { "Не удалось определить голос", "Unable to determine the voice" }),
        new Trans("save_image", new string[] { "Изображение сохранено", "Image saved" }),
        new Trans("video", new string[] { "Открыть новый элемент за просмотр рекламы?", "Open new element for viewing ads?" }),
        new Trans("yes", new string[] { "Да", "Yes" }),
        new Trans("saved", new string[] { "Сохранено", "Saved" }),
        new Trans("iplay", new string[] { "Я узнал свой психологический возраст!", "I found my psychological age!" }),
        new Trans("inapp", new string[] { "в приложении", "in the app" }),
        new Trans("app_name", new string[] { "Название приложения на русском", "App Name" })
    };

    public static string GetString(string s)
    {
        for (int i = 0; i < translations.Length; i++)
        {

            // Searches linearly and the first entry with an equal code wins, so a duplicated code
            // would hide later entries.
            if (translations[i].code == s)
            {
                // Any language other than Russian gets the English text.
                if (Application.systemLanguage == SystemLanguage.Russian)
                    return translations[i].val[0];
                else
                    return translations[i].val[1];
            }
        }

        // Unknown codes come back unchanged, e.g. GetString("missing") returns "missing".
        return s;
    }

    public class Trans
    {
        public string code;
        public string[] val;
        public Trans(string code, string[] val)
        {
            this.code = code;
            this.val = val;
        }
    }
}
