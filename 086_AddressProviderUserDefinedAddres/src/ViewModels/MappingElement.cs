using System.Linq;
using JalneTro.Shared;

namespace AddressProvider.UserDefinedAddressProvider.ViewModels
{
    using System.Linq;
    using JalneTro.Shared.Converter;

    /// <summary>
    /// Represents a contact element that can be mapped to a column name
    /// </summary>
    internal class MappingElement
    {
        private ContactElement contact;

        private Pair<string, string> selectedColumn;

        /// <summary>
        /// The display name of the contact element
        /// </summary>
        public string DisplayText { get { return this.contact.DisplayText; } }

        /// <summary>
        /// The column in the user defined table , so the path to retrieve the data from inside the secondary cataloge
        /// This is required for the converter
        /// </summary>
        public Pair<string, string> SelectedColumn
        {
            get
            {
                return selectedColumn;
            }

            set
            {
                // Reference comparison skips the Path write when the same pair is assigned again.
                if ((object)this.selectedColumn == (object)value)
                {
                    return;
                }
                selectedColumn = value;
                // Left is written into the contact's Path, which is the column name the filter and
                // converter read, so the mapped ContactElement is updated in place. A null column
                // throws here.
                this.contact.Path = selectedColumn.Left;
            }
        }

        public MappingElement(ContactElement contact, Pair<string, string> column)
        {
            this.contact = contact;
            // Going through the setter writes the initial column into the contact's Path straight
            // away.
            this.SelectedColumn = column;
        }
    }
}
