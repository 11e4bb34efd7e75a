/*
 * Supplies localized strings from per-culture XAML resource dictionaries packed in the plugin
 * assembly, picking the file by the host terminal's UI culture. The last loaded dictionary is
 * cached in static fields and reused while the culture key stays the same. A failure while loading
 * falls back to the en-US file. GetCultureString and GetCultureUriPath read through this cache,
 * and SetLanguageDictionary copies the current strings into a window's merged string dictionaries.
 */
using Serilog;
using System;
using System.Linq;
using System.Windows;

namespace Plugin.SailPlay.App.Helpers
{
    public static class CultureHelper
    {
        #region Private

        private const string CultureStringsResPathFormat = "/Plugin.SailPlay;component/App/Wpf/Res/Strings/Strings.{0}.xaml";

        /// <summary>
        /// Culture key of the cached dictionary. It is compared with the current key on each call
        /// to decide whether to load again.
        /// </summary>
        private static string _lastLangKey = string.Empty;

        private static ResourceDictionary _lastResourceDictionary;

        #endregion Private

        #region Public - methods

        public static string GetUICultureKey()
        {
            // Yields null when settings or culture are unavailable. For culture en-US the key is
            // "en-US" and the resource path ends in "Strings.en-US.xaml".
            return PluginContext.Operations.GetHostTerminalSettings()?.UICulture?.ToString();
        }

        public static ResourceDictionary GetCultureResourceDictionary()
        {
            try
            {
                var curLangKey = GetUICultureKey();

                if (_lastLangKey != curLangKey)
                {
                    var filePath = new Uri(string.Format(CultureStringsResPathFormat, curLangKey), UriKind.Relative);

                    var resDictionary = new ResourceDictionary()
                    {
                        Source = filePath
                    };

                    _lastResourceDictionary = resDictionary;
                    // The key is stored only after loading succeeds, so a failed load is tried
                    // again on the next call.
                    _lastLangKey = curLangKey;

                    return resDictionary;
                }
                else
                {
                    return _lastResourceDictionary;
                }
            }
            catch (Exception)
            {
                // The en-US fallback is not stored in the cache fields, so while loading keeps
                // failing, each call builds the fallback dictionary again.
                var filePath = new Uri(string.Format(CultureStringsResPathFormat, "en-US"), UriKind.Relative);

                var resDictionary = new ResourceDictionary()
                {
                    Source = filePath
                };

                return resDictionary;
            }
        }

        public static string GetCultureUriPath()
        {
            return GetCultureResourceDictionary().Source.OriginalString;
        }

        public static string GetCultureString(string key)
        {
            // Yields null for a key absent from the dictionary or for a value that is not a
            // string.
            return GetCultureResourceDictionary()[key] as string;
        }

        /// <summary>
        /// Установить выбранный файл локализации
        /// </summary>
        public static void SetLanguageDictionary(Window window)
        {
            if (window == null)
            {
                throw new ArgumentNullException(nameof(window));
            }

            var curResource = GetCultureResourceDictionary();

            // Only merged dictionaries whose source path contains "Strings." are updated; the
            // window's other resources are left as they are.
            var items = window.Resources.MergedDictionaries.Where(item => item.Source.OriginalString.Contains("Strings."));

            foreach (var oldResource in items)
            {
                foreach (string key in curResource.Keys)
                {
                    string newCulture = null;

                    try
                    {
                        newCulture = curResource[key] as string;

                        // Blank values are skipped, so the window keeps its current text for those
                        // keys.
                        if (!string.IsNullOrWhiteSpace(newCulture))
                        {
                            oldResource[key] = newCulture;
                        }
                    }
                    catch (Exception e)
                    {
                        // A failing key is logged and skipped, and the loop moves on to the
                        // remaining keys and dictionaries.
                        Log.Error(e, "Failed to set key {Key} to localized value {Value}: {ErrorMessage}", key, newCulture, e.Message);
                    }
                }
            }
        }

        #endregion Public - methods
    }
}
