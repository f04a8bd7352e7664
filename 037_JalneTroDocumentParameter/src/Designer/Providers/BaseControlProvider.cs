/*
 * Maps a control name to one of a fixed set of view control types from the designer's controls
 * namespace. The type list is built once, when the class is first used, and every lookup searches
 * that list.
 */
using JalneTro.DocumentParameter.ViewComponents.Controls;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalneTro.DocumentParameter.Designer.Providers
{
    public static class BaseControlProvider
    {
        /// <summary>
        /// Each type is read from a throwaway instance, so every listed control is constructed once
        /// during class initialization.
        /// </summary>
        private static IEnumerable<Type> BaseControlTypes { get; } = new List<Type>
            {
                new CheckBox().GetType(),
                new DatePicker().GetType(),
                new Image().GetType(),
                new Label().GetType(),
                new RadioButton().GetType(),
                new Separator().GetType(),
                new TextBlock().GetType(),
                new TextBox().GetType(),
                new ImagePicker().GetType(),
                new ComboBox().GetType()
            };

        /// <summary>
        /// Compares against the short Type.Name with an ordinal, case-sensitive match, so "TextBox"
        /// resolves but "textbox" or a namespace-qualified name returns null.
        /// </summary>
        public static Type Get(string name) =>
            BaseControlTypes.FirstOrDefault(t => t.Name.Equals(name));
    }
}
