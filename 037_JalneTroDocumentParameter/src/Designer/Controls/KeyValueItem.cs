namespace JalneTro.DocumentParameter.Designer.Controls
{
    /// <summary>
    /// An entry of a designer key/value list (see <see cref="Helpers.DynamicKeyValueListChangedHandler"/>).
    /// </summary>
    public class KeyValueItem
    {
    }
}
