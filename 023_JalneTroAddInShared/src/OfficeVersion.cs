using System;

namespace JalneTro.AddIn.Shared
{
    /// <summary>
    /// The version of the host application, from its Version string ("16.0").
    /// </summary>
    public class OfficeVersion
    {
        public OfficeVersion(string version)
        {
            Version = (int)double.Parse(version, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The major version: 12 is Office 2007, 14 Office 2010, 15 Office 2013.
        /// </summary>
        public int Version { get; }

        public bool IsOffice2007 => Version == 12;

        public bool IsOffice2010 => Version == 14;

        public bool IsOffice2007OrHigher => Version >= 12;

        public bool IsOffice2010OrHigher => Version >= 14;

        public bool IsOffice2013OrHigher => Version >= 15;
    }
}
