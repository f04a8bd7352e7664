// Stand-in for NetOffice OfficeApi.dll: built-in and custom document properties; they keep what was added and set.
using NetOffice.OfficeApi.Enums;

namespace NetOffice.OfficeApi
{
    public class DocumentProperties : StandInCollection<DocumentProperty>
    {
        public DocumentProperty Add(string Name, bool LinkToContent, object Type = null, object Value = null, object LinkSource = null)
        {
            var property = new DocumentProperty(this) { Name = Name, Value = Value };
            if (Type != null)
            {
                property.Type = (MsoDocProperties)Type;
            }

            InnerList.Add(property);
            return property;
        }

        protected override bool Matches(DocumentProperty item, object key) => item.Name == key as string;
    }

    public class DocumentProperty : COMObject
    {
        private readonly DocumentProperties properties;

        public DocumentProperty(DocumentProperties properties)
        {
            this.properties = properties;
        }

        public string Name { get; set; }

        public MsoDocProperties Type { get; set; }

        public object Value { get; set; }

        public void Delete()
        {
            properties.InnerList.Remove(this);
        }
    }
}
