namespace JalneTro.AddIn.Excel
{
    /// <summary>
    /// An object that wraps a COM object of Office, such as a view handed to a ribbon callback.
    /// </summary>
    public interface IComObjWrapper
    {
        /// <summary>
        /// Gets the wrapped COM object.
        /// </summary>
        object GetWrappedObject();
    }
}
