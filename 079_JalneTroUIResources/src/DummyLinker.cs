/*
 * Declares a public class whose only member is an empty constructor.
 */
namespace JalneTro.UI.Resources
{
    public class DummyLinker
    {
        public DummyLinker()
        {
        }
    }
}
