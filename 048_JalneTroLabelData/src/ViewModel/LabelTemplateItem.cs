/*
 * Holds a label template's id, name and configuration, and keeps Dimensions in step with the
 * configuration. Assigning a different Configuration object recomputes Dimensions through
 * LabelDataModule.GetDimensions, while reassigning the same reference does nothing.
 */
using System;
using JalneTro.Shared.DocumentFunction;

namespace JalneTro.LabelData.ViewModel
{
	public class LabelTemplateItem
	{
		private Configuration configuration;

		public Guid Id { get; set; }

		public string Name { get; set; }

		public Configuration Configuration
		{
			get { return this.configuration; }

			set
			{
				if (ReferenceEquals(value, this.configuration))
				{
					return;
				}

				this.configuration = value;
				Dimensions         = LabelDataModule.GetDimensions(this.configuration);
			}
		}

		/// <summary>
		/// Dimensions is written only by the Configuration setter and stays null until a
		/// configuration is assigned.
		/// </summary>
		public Tuple<int, int> Dimensions { get; private set; }
	}
}
