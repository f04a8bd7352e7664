/*
 * A WPF multi-value converter that picks the overwrite action for a language row. The three inputs
 * are the row's SnippetLanguageItem, the highlighted item, and a flag saying whether the
 * highlighted language has data in the template language.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using JalneTro.AddIn.Shared.Snippets.ViewModel;

namespace JalneTro.AddIn.Shared.Snippets {
    public class SnippetOverwriteLanguageActionConverter : IMultiValueConverter {

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            // Exactly three values are required; null or any other count throws.
            if ((values?.Length ?? 0) != 3) {
                throw new ArgumentOutOfRangeException(nameof(values), "Values can't be null and has to contain exactly 3 elements");
            }

            // While any binding is unresolved, UnsetValue is passed through so WPF falls back to
            // the default value.
            if (values.Any(v => DependencyProperty.UnsetValue.Equals(v))) {
                return DependencyProperty.UnsetValue;
            }

            var snippetLanguageViewModel = (SnippetLanguageItem)values[0];     
            var isSameLanguageAsHightlighted = ((SnippetLanguageItem)values[1]).Culture.Equals(snippetLanguageViewModel.Culture);
            var highlightedLanguageHasDataInTemplateLanguage = (bool)values[2];

            // For the highlighted row itself, the action is Overwrite when data exists and Create
            // otherwise; other rows get Delete, NoneExists or NoneDoesNotExist depending on their
            // own data and the flag.
            if (isSameLanguageAsHightlighted) {
                return snippetLanguageViewModel.DataExists ? SnippetOverwriteLanguageAction.Overwrite : SnippetOverwriteLanguageAction.Create;
            } else {
                if (snippetLanguageViewModel.DataExists) {
                    return highlightedLanguageHasDataInTemplateLanguage ? SnippetOverwriteLanguageAction.Delete : SnippetOverwriteLanguageAction.NoneExists;
                } else {
                    return SnippetOverwriteLanguageAction.NoneDoesNotExist;
                }
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }        
    }
}
