/*
 * Builds keyword completions for placeholder text such as "{D[abc" or "{[abc]}". The keyword lists
 * come from the document function module register, which is fetched through the service locator on
 * every access. The regex separates the opening, the optional D/U flag and the typed content. The
 * flag chooses between translation and configuration keywords, and the content filters them.
 */
using System.Text.RegularExpressions;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JalneTro.Shared.DocumentFunction;
using System;
using System.Collections.Generic;

namespace JalneTro.DocumentParameter.Designer.Providers
{
    public static class CompletionProvider
    {
        /// <summary>
        /// A new Regex is built on each read. With Multiline, ^ and $ apply per line, so the first
        /// matching line wins.
        /// </summary>
        private static Regex PlaceholderPattern
        {
            get
            {
                return new Regex("^(?'prefix'\\{(?'translation'D|U)?\\[)(?'content'.*)(?'suffix'(]}|$))", RegexOptions.Multiline);
            }
        }

        private static string Suffix
        {
            get
            {
                return "]}";
            }
        }

        private static IDocumentFunctionModuleRegister ModuleRegister =>
            ServiceLocator.Current.GetInstance<IDocumentFunctionModuleRegister>();

        public static CompletionData GetCompletionData(string input)
        {
            // Any exception while resolving the register through the locator is treated like a
            // missing register, and the method returns null.
            try
            {
                if (ModuleRegister == null || string.IsNullOrWhiteSpace(input))
                {
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }

            // The closing "]}" is stripped first so that it does not end up in content. For
            // example, "{U[abc]}" becomes "{U[abc", which gives prefix "{U[", translation "U" and
            // content "abc".
            if (input.EndsWith(Suffix))
            {
                input = input.Substring(0, input.Length - Suffix.Length);
            }

            var match = PlaceholderPattern.Match(input);
            if (match.Success)
            {
                var keyword = match.Groups["content"].Value;
                var completionData = new CompletionData
                {
                    Content = keyword,
                    Prefix = match.Groups["prefix"].Value,
                    Suffix = CompletionProvider.Suffix
                };

                if (match.Groups["translation"].Success)
                {
                    if (string.IsNullOrEmpty(keyword))
                    {
                        // With empty content, the full list is returned unfiltered.
                        completionData.Completions = ModuleRegister.TranslationProviderKeywords;
                    }
                    else
                    {
                        // The substring test is case-sensitive. If the register's list is null,
                        // Completions stays null rather than empty.
                        completionData.Completions = ModuleRegister.TranslationProviderKeywords?.Where(x => x.Contains(keyword));
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(keyword))
                    {
                        completionData.Completions = ModuleRegister.ConfigurationProviderKeywords;
                    }
                    else
                    {
                        completionData.Completions = ModuleRegister.ConfigurationProviderKeywords?.Where(x => x.Contains(keyword));
                    }
                }

                return completionData;
            }

            // Input without a "{[", "{D[" or "{U[" opening at a line start yields null.
            return null;
        }
    }

    /// <summary>
    /// Suffix is always set to "]}", even when the input lacked it. Prefix keeps the opening
    /// exactly as matched.
    /// </summary>
    public class CompletionData
    {
        public string Prefix { get; set; }
        public string Suffix { get; set; }
        public string Content { get; set; }
        public IEnumerable<string> Completions { get; set; }
    }
}
