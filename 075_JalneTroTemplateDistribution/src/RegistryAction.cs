/*
 * Lists four registry actions, with CreateAndUpdate as value zero and thus the default.
 */
namespace JalneTro.TemplateDistribution
{
  public enum RegistryAction
  {
    CreateAndUpdate,
    Create,
    Update,
    Remove
  }
}
