// Stand-in for the OpenID Connect sign-in service: starts the provider for one client until Enter is pressed.
using System;

namespace OidcProvider
{
    public static class Program
    {
        /// <summary>OidcProvider.exe authority client-id client-secret, e.g. http://127.0.0.1:5001 jalnetro secret.</summary>
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: OidcProvider.exe <authority> <client id> <client secret>");
                return 1;
            }

            using (new IdentityProvider(args[0], args[1], args[2]))
            {
                Console.WriteLine("Sign-in service at {0}/.well-known/openid-configuration; Enter stops it.", args[0].TrimEnd('/'));
                Console.ReadLine();
            }

            return 0;
        }
    }
}
