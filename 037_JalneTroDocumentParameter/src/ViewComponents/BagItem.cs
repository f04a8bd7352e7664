/*
 * Holds one field's value and its validation state, looked up by Key.
 */
namespace JalneTro.DocumentParameter.ViewComponents
{
    public class BagItem
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public bool IsValid { get; set; }
        public string ValidationMessage { get; set; }
    }
}
