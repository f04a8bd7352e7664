/*
 * Turns a toolbox command name into a new icon object. Create returns null for a null, empty or
 * "Icon" name, builds a table of closures that each store a fresh instance in a captured local,
 * runs the one keyed by the name, and returns that local.
 */
using System;
using System.Collections.Generic;

namespace JalneTro.DocumentParameter.Designer.Icons
{
	/// <summary>
	/// Factory for creation icon instances.
	/// </summary>
	public static class IconFactory
	{
		/// <summary>
		/// Creates icon instance for specified name.
		/// </summary>
		/// <param name="name">Name of toolbox command.</param>
		public static IconBase Create(string name)
		{
			// "Icon" has no table entry, so this check makes it return null instead of failing the
			// lookup below.
			if (string.IsNullOrEmpty(name) || (string.Equals("Icon", name)))
				return null;

			IconBase icon = null;
			// Keys come from nameof, so they equal the class names and match case-sensitively:
			// "SaveIcon" finds an entry, "saveicon" does not.
			var creators = new Dictionary<string, Action>
			{
				{nameof(AddIcon), () => icon = new AddIcon()},
				{nameof(ButtonIcon), () => icon = new ButtonIcon()},
				{nameof(CheckBoxIcon), () => icon = new CheckBoxIcon()},
				{nameof(ComboBoxIcon), () => icon = new ComboBoxIcon()},
				{nameof(DatePickerIcon), () => icon = new DatePickerIcon()},
				{nameof(DeleteIcon), () => icon = new DeleteIcon()},
				{nameof(DownIcon), () => icon = new DownIcon()},
				{nameof(ErrorIcon), () => icon = new ErrorIcon()},
				{nameof(ImageIcon), () => icon = new ImageIcon()},
				{nameof(LabelIcon), () => icon = new LabelIcon()},
				{nameof(RadioButtonIcon), () => icon = new RadioButtonIcon()},
				{nameof(RedoIcon), () => icon = new RedoIcon()},
				{nameof(SaveIcon), () => icon = new SaveIcon()},
				{nameof(SeparatorIcon), () => icon = new SeparatorIcon()},
				{nameof(SettingsIcon), () => icon = new SettingsIcon()},
				{nameof(TextBlockIcon), () => icon = new TextBlockIcon()},
				{nameof(TextBoxIcon), () => icon = new TextBoxIcon()},
				{nameof(ImagePickerIcon), () => icon = new ImagePickerIcon()},
				{nameof(UndoIcon), () => icon = new UndoIcon()},
				{nameof(UpIcon), () => icon = new UpIcon()}
			};

			// The indexer throws KeyNotFoundException for any name not in the table, so unknown
			// names never reach the return.
			creators[name]();

			// The invoked closure has just assigned the new instance to this captured local.
			return icon;
		}
	}
}
