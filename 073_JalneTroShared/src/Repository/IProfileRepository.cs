/*
 * Finds a single profile by its title.
 */
namespace JalneTro.Shared.Repository
{
    public interface IProfileRepository<out TProfile> where TProfile : IProfile
    {
        TProfile GetProfileByTitle(string title);
    }
}
