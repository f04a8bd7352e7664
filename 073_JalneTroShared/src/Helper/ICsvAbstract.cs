/*
 * Internal CSV contract with a settable delimiter character and a Close call.
 */
namespace JalneTro.Shared.Helper
{
    internal interface ICsvAbstract
    {
        char Delimiter { get; set; }

        void Close();
    }
}
