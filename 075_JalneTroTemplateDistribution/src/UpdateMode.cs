/*
 * Lists six update modes, with Merge as value zero and thus the default.
 */
namespace JalneTro.TemplateDistribution
{
  public enum UpdateMode
  {
    Merge,
    Replace,
    Remove,
    InstallFont,
    RemoveFont,
    ViaFiles
  }
}
