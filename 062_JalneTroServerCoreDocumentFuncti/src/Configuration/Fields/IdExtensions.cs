namespace JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.Fields
{
    public static class IdExtensions
    {
        // must be kept in sync with server Functions/DocumentFunctions\ScriptingScripts\Forms\form.js - Function(s): sanitizeFieldId AND DocumentFunctions.CSharp - Forms.CS - Configuration - Fields - IdExtensions - Function(s): ToJSIdentifier
        public static string ToJSIdentifier(this string id)
        {
            // Escaping in this order keeps the mapping one to one: "a_b" becomes "a__b" and "a.b"
            // becomes "a_b". Swapping the two steps would also turn "a.b" into "a__b".
            return id
                .Replace("_", "__") // 1. must be first since 2. mutates _ which is used in replacement string
                .Replace(".", "_"); // 2.
        }
    }
}
