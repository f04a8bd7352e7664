// Stand-in for the Active Directory object picker (ActiveDirectoryObjectPicker,
// CubicOrange.Windows.Forms.ActiveDirectory), which no registry serves: one object that was picked.

namespace CubicOrange.Windows.Forms.ActiveDirectory
{
    public class DirectoryObject
    {
        public DirectoryObject(string name, string path, string schemaClassName, string upn)
        {
            Name = name;
            Path = path;
            SchemaClassName = schemaClassName;
            Upn = upn;
        }

        public string Name { get; }

        /// <summary>The ADsPath, e.g. LDAP://CN=Anna,DC=example,DC=com.</summary>
        public string Path { get; }

        /// <summary>"user", "group", ...</summary>
        public string SchemaClassName { get; }

        public string Upn { get; }
    }
}
