/*
 * Carries one change notification from a control: the control's Id, its current value, whether
 * that value is valid, and the name of the control's on-change function.
 */
namespace JalneTro.DocumentParameter.ViewComponents.Controls
{
    public class ObserveCallback
    {
        public ObserveCallback(string id, string value, bool isvalid, string definedOnChangeFunction)
        {
            Id = id;
            CurrentValue = value;
            IsValid = isvalid;
            DefinedOnChangeFunction = definedOnChangeFunction;
        }

        public string Id { get; set; }

        public string CurrentValue { get; set; }

        public bool IsValid { get; set; }

        public string DefinedOnChangeFunction { get; set; }
    }
}
