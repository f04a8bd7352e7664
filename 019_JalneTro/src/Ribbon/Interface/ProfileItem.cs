/*
 * Holds one profile's data for a ribbon menu, deriving its group label from IsForeignProfile and a
 * comma-separated tooltip from whichever fields are set.
 */
using System;
using System.Drawing;

using JalneTro.Core;

namespace JalneTro.Ribbon.Interface
{
	public class ProfileItem
	{
		public Guid Id { get; set; }
		public string Title { get; set; }
		public Image Image { get; set; }
		public bool IsForeignProfile { get; set; }
		public bool CanUseAsAuthor { get; set; }
		public string User { get; set; }
		public string OrganisationUnit { get; set; }

		public string Tag
		{
			get => (IsForeignProfile) ? Resources.RibbonMenuButtonLabelForeignProfiles : Resources.RibbonMenuButtonLabelOwnProfiles;
		}
		public string Tooltip
		{
			get
			{
				string tooltip = "";
				if (!string.IsNullOrEmpty(User))
				{
					tooltip += User;
				}
				if (!string.IsNullOrEmpty(OrganisationUnit))
				{
					tooltip += string.IsNullOrEmpty(tooltip) ? OrganisationUnit : ", " + OrganisationUnit;
				}
				if (IsForeignProfile)
				{
					// Foreign profiles add the as-author text when CanUseAsAuthor is set, else the
					// on-behalf-of text; e.g. User "A" with no unit gives "A, " followed by that
					// text.
					tooltip += (CanUseAsAuthor) ? (string.IsNullOrEmpty(tooltip)) ? Resources.SharedProfileTooltipAsAuthor : ", " + Resources.SharedProfileTooltipAsAuthor : (string.IsNullOrEmpty(tooltip)) ? Resources.SharedProfileTooltipOnBehalfOf : ", " + Resources.SharedProfileTooltipOnBehalfOf;
				}
				return tooltip;
			}
		}
		public bool IsSelected { get; set; }
	}
}
