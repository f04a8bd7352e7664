using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using JalneTro.Core.JalneTroService;
using JalneTro.Shared.Enum;

namespace JalneTro.Core.Repository
{
    /// <summary>
    /// Holds one profile together with its field containers; Clone copies both so that edits to the
    /// copy leave the source untouched.
    /// </summary>
    public class ProfileFieldContainer
    {
        public Profile Profile { get; set; }
        public List<FieldContainer> Fields { get; set; }

        /// <summary>returns the image of the field with type 2</summary>
        public Image ProfileImage
        {
            get
            {
                // Picks the first field whose ImageType is Picture; returns null when there is no
                // such field or it has no blob.
                var fieldContainer = Fields.FirstOrDefault(x => x.Field.ImageType == ImageTypeEnum.ProfileImage);
                return fieldContainer?.Blob?.GetImage();
            }
        }

        // create a deep copy
        public ProfileFieldContainer Clone()
        {
            // copy all, var declaration and property initializert will be overwritten in the next steps
            ProfileFieldContainer result = (ProfileFieldContainer)MemberwiseClone();

            // assign data container
            result.Profile = Profile.Clone();

            //create new field container list
            result.Fields = new List<FieldContainer>();
            result.Fields.AddRange(this.Fields.Select(x => x.Clone()));//we need deep cloning here because properties of container field may be changed -> this will change also the properties of the source fieldcontainerfield because we use references else

            return result;
        }
    }
}
