/*
 * A concrete note element whose XML text content goes into Note.Text.
 */
using System;

namespace JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.StructuralElements
{
    [Serializable]
    public class Info : Note
    {
    }
}
