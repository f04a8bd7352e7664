using System.ComponentModel.Composition;

namespace JalneTro.Document.ViewModels
{
    /// <summary>
    /// Nothing means the user chose neither action.
    /// </summary>
    public enum MoveCopyAction
    {
        Move,
        Copy,
        Nothing
    }
}
