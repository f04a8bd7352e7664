/*
 * Row view models pairing a FieldBaseRowViewModel with a typed checkbox or image field view model.
 */
namespace JalneTro.Organization.ViewModels.Fields
{
    public class FieldCheckboxRowViewModel : FieldBaseRowViewModel
    {
        public FieldCheckboxViewModel Field { get; set; }
    }

    public class FieldImageRowViewModel : FieldBaseRowViewModel
    {
        public FieldImageViewModel Field { get; set; }
    }
}
