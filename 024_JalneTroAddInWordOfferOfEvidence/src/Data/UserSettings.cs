/*
 * Holds the user's pane and publish preferences as plain auto-properties, each labelled with a
 * Description and a DefaultValue attribute. The DefaultValue attribute assigns nothing by itself,
 * so a new instance starts with the CLR defaults (0, false, null and OutputFormat's zero value)
 * until some caller applies the attribute values.
 */
using JalneTro.AddIn.Word.OfferOfEvidence.Business;
using System.ComponentModel;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data
{
	/// <summary>
	///     Settings object for the user settings.
	///     <para />
	///     When adding or renaming settings here, don't forget to add the changes in <see cref="UserSettingsService" />
	///     and in OfferOfEvidenceAdminSettings.xaml (AddIns/OfferOfEvidence/Settings.xaml).
	/// </summary>
	public class UserSettings
	{
		#region Pane Settings

		[Description("Gets or sets the width of the pane")]
		[DefaultValue(400)]
		public int PaneWidth { get; set; }

		[Description("Gets or sets visibility of the date column within the pane")]
		[DefaultValue(false)]
		public bool IsDateColumnVisible { get; set; }

		[Description("Gets or sets the position of the pane")]
		[DefaultValue(2)]
		public int PanePosition { get; set; }

		[Description("Gets or sets the height of the pane")]
		[DefaultValue(400)]
		public int PaneHeight { get; set; }

		[Description("Gets or sets visibility of the notes column within the pane")]
		[DefaultValue(false)]
		public bool IsNotesColumnVisible { get; set; }

		/// <summary>
		/// The declared default true differs from the false a new instance gets, as with the other
		/// settings declared true.
		/// </summary>
		[Description("Gets or sets whether the Preview Handler is enabled")]
		[DefaultValue(true)]
		public bool IsPreviewEnabled { get; set; }

		/// <summary>
		/// The declared default null matches the CLR default, so here attribute and starting value
		/// agree.
		/// </summary>
		[Description("Gets or sets the last used external file source")]
		[DefaultValue(null)]
		public string LastUsedExternalFileSource { get; set; }

		[Description("Gets or sets wether warnings are shown for refreshing if the document is huge.")]
		[DefaultValue(true)]
		public bool ShowHugeDocWarnings { get; set; }

		[Description("Gets or sets wether hotkeys are enabled for inserting paragraph numbers and cross references.")]
		[DefaultValue(true)]
		public bool ParagraphNumberingHotkeysEnabled { get; set; }

		#endregion

		#region Publish Settings

		/// <summary>
		/// Settings whose Description starts with [Publish] form the publish group; two of its four
		/// settings default to false, while PublishIncludeLinks defaults to true and
		/// PublishOutputFormat to PDF.
		/// </summary>
		[Description("[Publish] Gets or sets whether all attachements get apended to the document.")]
		[DefaultValue(false)]
		public bool PublishCreateSinglePdf { get; set; }

		[Description("[Publish] Gets or sets whether all numbers of evidence within document are fixed when publishing.")]
		[DefaultValue(false)]
		public bool PublishFixNumbers { get; set; }

		[Description("[Publish] Gets or sets whether links are included in the final pdfs.")]
		[DefaultValue(true)]
		public bool PublishIncludeLinks { get; set; }

		/// <summary>
		/// The enum default PDF only matches a new instance if PDF is OutputFormat's zero value.
		/// </summary>
		[Description("[Publish] Gets or sets the output format.")]
		[DefaultValue(OutputFormat.PDF)]
		public OutputFormat PublishOutputFormat { get; set; }

		#endregion
	}
}
