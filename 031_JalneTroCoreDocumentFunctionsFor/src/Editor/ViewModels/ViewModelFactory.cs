/*
 * Creates the editor view model that matches a form configuration element's runtime type and
 * passes the main view model through to it.
 */
using System;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.Fields;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.StructuralElements;

namespace JalneTro.CoreDocumentFunctions.Forms.Editor.ViewModels
{
	public class ViewModelFactory
	{
		public static BaseElementViewModel GetViewModelFromElement(BaseElementOrGroup element, EditorMainViewModel mainViewModel)
		{
			// Hidden fields are rejected before type matching, so they never get a view model.
			if (element is BaseField baseField)
			{
				if (baseField.IsHidden)
				{
					throw new ArgumentOutOfRangeException(nameof(element));
				}
			}

			switch (element)
			{
				case Group group:
					return new GroupViewModel(group, mainViewModel);
				case Info info:
					return new InfoViewModel(info, mainViewModel);
				case Date date:
					return new DateViewModel(date, mainViewModel);
				case Text text:
					return new TextViewModel(text, mainViewModel);
				case YesNo yesNo:
					return new YesNoViewModel(yesNo, mainViewModel);
				case Choice choice:
					return new ChoiceViewModel(choice, mainViewModel);
				// Any other element type is rejected with ArgumentOutOfRangeException, so a new
				// element type needs its own case here.
				default:
					throw new ArgumentOutOfRangeException(nameof(element));
			}
		}
	}
}
