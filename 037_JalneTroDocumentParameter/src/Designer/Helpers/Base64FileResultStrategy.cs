using System;
using System.IO;

namespace JalneTro.DocumentParameter.Designer.Helpers
{
    /// <summary>
    /// The file's bytes as Base64 text; the picker shows the file name.
    /// </summary>
    public class Base64FileResultStrategy : FileResultStrategy
    {
        public override bool DisplayContent => false;

        public override string ReadFile(string fileName)
        {
            return Convert.ToBase64String(File.ReadAllBytes(fileName));
        }
    }
}
