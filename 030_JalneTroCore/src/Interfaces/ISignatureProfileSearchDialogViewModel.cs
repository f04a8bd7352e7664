using System;
using System.Collections.Generic;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Controls.Prism;

namespace JalneTro.Core.Interfaces
{
    /// <summary>
    /// The dialog in which the signers of a document are chosen and put in order.
    /// </summary>
    public interface ISignatureProfileSearchDialogViewModel
    {
        /// <summary>
        /// The chosen signers in signing order.
        /// </summary>
        IEnumerable<Guid> SignatureProfileIds { get; }

        DelegateCommand AddToSignatureListCommand { get; }

        /// <summary>
        /// Offers the permitted profiles, or all profiles without such a list, and starts with
        /// the given signers, else with the signers of the container's profile.
        /// </summary>
        void Initialize(ProfileFieldContainer container, List<Guid> signers, List<PermittedProfile> permittedProfiles = null);
    }
}
