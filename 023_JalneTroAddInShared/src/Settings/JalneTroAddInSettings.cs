/*
 * Holds per-user add-in preferences as nullable values: the saved snippet tree selection, which
 * snippet tree folders are shown, whether the Word, Outlook and input fields panes are visible,
 * and which snippet groups are expanded. Every member is a plain auto-property, and the
 * Description and DefaultValue attributes only attach metadata that other code can read.
 */
using System.ComponentModel;

namespace JalneTro.AddIn.Shared.Settings
{
    public class JalneTroAddInSettings
    {
        [Description("Stores the users snippet tree selections")]
        public string SnippetTreeSettings
        {
            get; set;
        }

        /// <summary>
        /// DefaultValue(true) does not assign anything, so a freshly constructed instance holds
        /// null here and in the other folder flags until a value is set. Code reading these flags
        /// must decide what null means.
        /// </summary>
        [DefaultValue(true)]
        [Description("Stores the users snippet tree selection of favorite folder")]
        public bool? SnippetTreeShowFavorites
        {
            get; set;
        }

        [DefaultValue(true)]
        [Description("Stores the users snippet tree selection of recently used folder")]
        public bool? SnippetTreeShowRecentlyUsed
        {
            get; set;
        }

        [DefaultValue(true)]
        [Description("Stores the users snippet tree selection of public folder")]
        public bool? SnippetTreeShowPublic
        {
            get; set;
        }

        [DefaultValue(true)]
        [Description("Stores the users snippet tree selection of private folder")]
        public bool? SnippetTreeShowPrivate
        {
            get; set;
        }

        [DefaultValue(true)]
        [Description("Stores the users snippet tree selection of designer folder")]
        public bool? SnippetTreeShowDesigner
        {
            get; set;
        }

        /// <summary>
        /// Contains the word templates custom ui information "Snippets Pane" visibility
        /// </summary>
        [Description("Stores visibility of snippets pane in Word")]
        public bool? WordSnippetsPaneActivated
        {
            get; set;
        }

        /// <summary>
        /// Contains the outlook snippets visibility 
        /// </summary>
        [Description("Stores visibility of snippets pane in Outlook")]
        public bool? OutlookSnippetsPaneActivated
        {
            get; set;
        }

        /// <summary>
        /// Contains the word templates custom ui information visibility
        /// </summary>
        [Description("Stores visibility of input fields pane")]
        public bool? InputFieldsPaneActivated
        {
            get; set;
        }
        /// <summary>
        /// Per its description this holds GUIDs separated by commas, but nothing here parses or
        /// checks the string, so malformed or duplicate ids pass through unchanged.
        /// </summary>
        [Description("Stores the guids of expanded snippet groups comma separated")]
        public string ExpandedSnippetGroupIds
        {
            get;
            set;
        }
    }
}
