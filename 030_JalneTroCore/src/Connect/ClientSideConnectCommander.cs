using JalneTro.Core.Connect.Commands;
using JalneTro.DocumentEngine.Connect;
using JalneTro.Shared.Connect;

namespace JalneTro.Core.Connect
{
    /// <summary>
    /// The Connect commands of the client: those of the document engine plus the ones that need
    /// the desktop (open the document, start a process, print).
    /// </summary>
    public class ClientSideConnectCommander : ConnectCommander
    {
        protected override IConnectCommand GetCommandImplementation(Command command)
        {
            switch (command?.Name)
            {
                case "DefaultProcess":
                    return new DefaultProcess();
                case "InvokeProcess":
                    return new InvokeProcess();
                case "Print":
                    return new Commands.Print();
                default:
                    return base.GetCommandImplementation(command);
            }
        }
    }
}
