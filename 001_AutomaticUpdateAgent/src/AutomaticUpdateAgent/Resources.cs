using System.Collections.Generic;

namespace AutomaticUpdateAgent
{
    /// <summary>
    /// Тексты интерфейса по ключу
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<string, string> texts = new Dictionary<string, string>
        {
            { "prepareFolders", "Preparing folders..." },
            { "downloadList", "Downloading the update list..." },
            { "making download list", "Making the download list..." },
            { "Start downloading files", "Start downloading files..." },
            { "tryAgain", "Try again?" },
            { "errorOccuredDuring", "Error occured during downloading" }
        };

        /// <summary>
        /// Returns the text for the key, or the key itself when there is none.
        /// </summary>
        public static string getResource(string key)
        {
            string text;
            return texts.TryGetValue(key, out text) ? text : key;
        }
    }
}
