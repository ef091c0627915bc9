using System.Globalization;

namespace HandyOutliner
{
    public static class Res
    {
        // Sets the UI culture of the program's messages.
        public static void SetLanguage(string language)
        {
            CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo(language);
        }
    }
}
