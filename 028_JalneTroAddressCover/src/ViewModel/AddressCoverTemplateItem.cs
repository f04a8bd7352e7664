using System;
using JalneTro.Shared.DocumentFunction;

namespace JalneTro.AddressCover.ViewModel
{
	/// <summary>
	/// An address cover template as offered to the dialog, with the configuration of its address cover
	/// document function.
	/// </summary>
	public class AddressCoverTemplateItem
	{
		public Guid Id { get; set; }

		public string Name { get; set; }

		public Configuration Configuration { get; set; }
	}
}
