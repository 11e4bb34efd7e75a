/*
 * Collects every string_ key used in .cs and .xaml files under src. Checks that each key is
 * defined in both the Russian and English dictionaries, and that each Russian entry has the same
 * placeholders as its English one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace Plugin.SailPlay.Tests
{
    public class StringsTests
    {
        [Fact]
        public void EveryKeyUsedStandsInBothDictionariesWithTheSamePlaceholders()
        {
            var root = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the test output folder to the folder that holds the solution file,
            // where src is found.
            while (!File.Exists(Path.Combine(root.FullName, "Plugin.SailPlay.slnx")))
                root = root.Parent;
            var src = Path.Combine(root.FullName, "src");
            var usedKeys = Directory.EnumerateFiles(src, "*.*", SearchOption.AllDirectories)
                .Where(path => (path.EndsWith(".cs") || path.EndsWith(".xaml")) && !path.Contains("Strings."))
                .SelectMany(path => Regex.Matches(File.ReadAllText(path), @"\bstring_[a-z0-9_]+").Select(match => match.Value))
                .Distinct()
                .ToList();
            var ru = Read(Path.Combine(src, "Wpf", "Res", "Strings", "Strings.ru-RU.xaml"));
            var en = Read(Path.Combine(src, "Wpf", "Res", "Strings", "Strings.en-US.xaml"));

            Assert.NotEmpty(usedKeys);
            Assert.DoesNotContain(usedKeys, key => !ru.ContainsKey(key) || !en.ContainsKey(key));
            Assert.DoesNotContain(ru.Keys, key => Placeholders(ru[key]) != Placeholders(en[key]));
        }

        private static Dictionary<string, string> Read(string path)
        {
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            // Keys come from the XAML x:Key attribute, and ToDictionary throws if a file defines a
            // key twice.
            return XDocument.Load(path).Root.Elements().ToDictionary(element => (string)element.Attribute(x + "Key"), element => element.Value);
        }

        private static string Placeholders(string text)
            => string.Join(",", Regex.Matches(text, @"\{\d+[^}]*\}").Select(match => match.Value).OrderBy(value => value));
    }
}
