/*
 * Wraps either a Profile or a PermittedProfile for display in a signature profile list and exposes
 * one set of properties over both. Each constructor sets only one of the two. The getters read
 * from Profile when it is set and otherwise from PermittedProfile, falling back to an empty string
 * or Guid.Empty when neither provides a value. Permissions come only from PermittedProfile, and
 * Priority is stored on the Profile or, for permitted profiles, in a local field.
 */
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.Core.JalneTroService;
using JalneTro.Shared.Enum;
using System;
using System.Collections.Generic;

namespace JalneTro.Organization.ViewModels
{
    public class SignatureProfileItemViewModel : NotificationObject
    {
        public Profile Profile { get; private set; }
        public PermittedProfile PermittedProfile { get; private set; }

        /// <summary>
        /// Holds the priority only when no Profile is wrapped; it starts at 0.
        /// </summary>
        private int priority;

        public string Title
        {
            get
            {
                if (Profile == null)
                {
                    return PermittedProfile == null ? "" : PermittedProfile.Title;
                }

                return Profile.Title;
            }
        }

        public Guid Id
        {
            get
            {
                if (Profile == null)
                {
                    return PermittedProfile == null ? Guid.Empty : PermittedProfile.Id;
                }

                return Profile.Id;
            }
        }

        public string OrganisationUnitName
        {
            get
            {
                if (Profile == null)
                {
                    return PermittedProfile == null ? "" : PermittedProfile.OrganizationName;
                }

                return Profile.OrganizationUnitName;
            }
        }

        public Guid OrganisationUnitId
        {
            get
            {
                // When a Profile is wrapped but its OrganizationUnitId is null, the
                // PermittedProfile branch is tried instead. That branch yields Guid.Empty when no
                // permitted profile is wrapped.
                if (Profile == null || !Profile.OrganizationUnitId.HasValue)
                {
                    if (PermittedProfile == null || !PermittedProfile.OrganizationId.HasValue)
                    {
                        return Guid.Empty;
                    }

                    return PermittedProfile.OrganizationId.Value;
                }

                return Profile.OrganizationUnitId.Value;
            }
        }

        public List<PermissionsEnum> Permissions
        {
            get
            {
                // Returns a new empty list when no permitted profile is wrapped or its Permissions
                // is null, so callers can iterate without a null check; items added to that list
                // are not kept anywhere.
                if (PermittedProfile != null)
                {
                    return PermittedProfile.Permissions == null
                        ? new List<PermissionsEnum>()
                        : PermittedProfile.Permissions;
                }

                return new List<PermissionsEnum>();
            }
        }

        public int Priority
        {
            get
            {
                if (Profile == null)
                {
                    return priority;
                }

                return Profile.Priority;
            }
            set
            {
                // With a Profile, the value is written through to the model. Otherwise it stays
                // only in this wrapper. Neither path raises a change notification.
                if (Profile != null)
                {
                    Profile.Priority = value;
                }
                else
                {
                    priority = value;
                }
            }
        }

        public SignatureProfileItemViewModel(Profile profile)
        {
            Profile = profile;
        }

        public SignatureProfileItemViewModel(PermittedProfile profile)
        {
            PermittedProfile = profile;
        }
    }
}
