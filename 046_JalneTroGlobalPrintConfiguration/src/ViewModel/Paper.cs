/*
 * One paper definition, stored as XML attributes except Name, DisplayName and Description, which
 * are written as child elements. OrganizationUnit is saved through a string property so that bad
 * input is tolerated. The view model uses Name as the paper group and offers a copy constructor
 * for duplicating a paper.
 */
namespace JalneTro.GlobalPrintConfigurationProvider.ViewModel
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    public class Paper
    {
        [XmlAttribute]
        public Guid Id { get; set; }

        [XmlAttribute]
        public bool Logo { get; set; }

        [XmlAttribute]
        public bool Color { get; set; }

        [XmlAttribute]
        public bool Default { get; set; }

        [XmlAttribute]
        public string Format { get; set; }

        [XmlAttribute]
        public string Orientation { get; set; }

        [XmlAttribute]
        public int Lcid { get; set; }

        [XmlIgnore]
        public Guid OrganizationUnit { get; set; }

        /// <summary>
        /// The getter always writes the Guid text. The setter turns blank or unparsable text into
        /// Guid.Empty instead of making deserialization fail.
        /// </summary>
        [XmlAttribute("OrganizationUnit")]
        public string OrganizationUnitXml
        {
            get
            {
                return this.OrganizationUnit.ToString();
            }

            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    this.OrganizationUnit = Guid.Empty;
                    return;
                }

                try
                {
                    this.OrganizationUnit = Guid.Parse(value);
                }
                catch (Exception)
                {
                    this.OrganizationUnit = Guid.Empty;
                }
            }
        }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        public Paper()
        {
        }

        /// <summary>
        /// Copies every property one by one; a null paper throws a NullReferenceException.
        /// </summary>
        public Paper(Paper paper)
        {
            this.Id = paper.Id;
            this.Logo = paper.Logo;
            this.Lcid = paper.Lcid;
            this.Color = paper.Color;
            this.Format = paper.Format;
            this.Orientation = paper.Orientation;
            this.OrganizationUnit = paper.OrganizationUnit;
            this.Name = paper.Name;
            this.DisplayName = paper.DisplayName;
            this.Description = paper.Description;
            this.Default = paper.Default;
        }
    }
}
