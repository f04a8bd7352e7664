/*
 * Holds document protection options as public serializable fields and gives them value equality,
 * so two settings objects with the same field values compare equal and hash alike.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace JalneTro.Shared.Document
{
    [DataContract]
    public class DocumentProtectionSettings
    {
        [DataMember] public string ProtectionType;

        [DataMember] public bool NoReset;

        [DataMember] public bool ShowPasswordDialog;

        [DataMember] public string Password;

        [DataMember] public string RevisionsMarkup;

        [DataMember] public bool UseIrm;

        [DataMember] public bool EnforceStyleLock;

        public override bool Equals(object obj)
        {
            // An exact type match is required, so an instance of a derived type never equals a
            // base instance.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            var other = (DocumentProtectionSettings)obj;
            return ProtectionType == other.ProtectionType &&
                   NoReset == other.NoReset &&
                   ShowPasswordDialog == other.ShowPasswordDialog &&
                   Password == other.Password &&
                   UseIrm == other.UseIrm &&
                   EnforceStyleLock == other.EnforceStyleLock &&
                   RevisionsMarkup == other.RevisionsMarkup;
        }

        public override int GetHashCode()
        {
            // Fields are folded in with a fixed seed and multiplier, and the arithmetic wraps in
            // C#'s default unchecked context. ShowPasswordDialog is left out of the hash, which
            // still keeps equal objects on equal hashes. Null strings hash to zero.
            var hashCode = 1147629291;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ProtectionType);
            hashCode = hashCode * -1521134295 + NoReset.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Password);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(RevisionsMarkup);
            hashCode = hashCode * -1521134295 + UseIrm.GetHashCode();
            hashCode = hashCode * -1521134295 + EnforceStyleLock.GetHashCode();
            return hashCode;
        }
    }
}
