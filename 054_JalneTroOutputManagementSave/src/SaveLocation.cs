/*
 * Holds a save target URI, exported through MEF, which a reader can clear with Reset after use.
 */
using System.ComponentModel.Composition;
using JalneTro.Core.Interfaces;

namespace JalneTro.OutputManagement.Save
{
  [Export(typeof(IDocumentSaveLocation))]
  public class SaveLocation : IDocumentSaveLocation
  {
    public string Uri { get; set; }

    public void Reset()
    {
      // Sets it to empty rather than null; string.IsNullOrEmpty checks treat both as no target.
      Uri = string.Empty;
    }
  }
}
