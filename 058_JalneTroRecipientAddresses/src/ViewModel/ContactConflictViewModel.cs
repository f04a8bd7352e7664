using System.Xml.Serialization;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Converter;

namespace JalneTro.RecipientAddresses.ViewModel
{
  /// <summary>
  /// Copies a ContactConflict and adds generated address block previews of the stored contact and
  /// of the selected item.
  /// </summary>
  public class ContactConflictViewModel : ContactConflict
  {
    private readonly AddressBlockGenerator _labelConverter = new AddressBlockGenerator();

    /// <summary>
    /// Initializes a new instance of the <see cref="ContactConflictViewModel"/> class.
    /// </summary>
    /// <param name="contactConflict">The contact conflict.</param>
    public ContactConflictViewModel(ContactConflict contactConflict)
    {
      // These are reference assignments, so edits to Contact, Proposal, Items or SelectedItem
      // through this view model also appear in the wrapped conflict.
      Contact = contactConflict.Contact;
      Proposal = contactConflict.Proposal;
      Resolution = contactConflict.Resolution;
      Items = contactConflict.Items;
      SelectedItem = contactConflict.SelectedItem;
    }

    /// <summary>
    /// Gets the selected item address block.
    /// </summary>
    /// <value>
    /// The selected item address block.
    /// </value>
    [XmlIgnore]
    public string SelectedItemAddressBlock
    {
      // Regenerated on every read and never change-notified, so a binding will not refresh when
      // SelectedItem changes.
      get
      {
        return _labelConverter.GenerateAddressBlock(SelectedItem, null);
      }
    }

    /// <summary>
    /// Gets the contact address block.
    /// </summary>
    /// <value>
    /// The contact address block.
    /// </value>
    [XmlIgnore]
    public string ContactAddressBlock
    {
      get
      {
        return _labelConverter.GenerateAddressBlock(Contact, null);
      }
    }
  }
}
