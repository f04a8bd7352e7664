/*
 * Identity and display title of a profile.
 */
namespace JalneTro.Shared.Repository
{
    using System;

    public interface IProfile
    {
        Guid Id { get; }

        string Title { get; }
    }
}
