/*
 * Value access and validation reporting exposed to scripts.
 */
namespace JalneTro.Shared.Scripting.V1 {

    public interface IJavascriptApi {
        string getValue(string key);
        void setValue(string key, string value);
        void addValidationMessage(string key, string message);
    }
}
