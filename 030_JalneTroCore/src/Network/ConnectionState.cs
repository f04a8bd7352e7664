namespace JalneTro.Core.Network
{
    /// <summary>
    /// State of the connection to the JalneTro web service as ConnectivityManager last saw it.
    /// </summary>
    public enum ConnectionState
    {
        Unknown,
        Connected,
        ConnectedAndAuthenticated,
        ConnectedAndAuthenticatedVersionBad,
        ConnectedAndAuthenticatedVersionNoMatch,
        ConnectionLost,
        NoCache,
        NoConnectionPossible,
        NoInternetConnection,
        NoInternetConnectionCached,
        NotAuthenticated,
        NotAuthorized,
        NotReachable,
        OffLine,
        OffLineManually,
        OffLineModeAvailable,
        OffLineModeCacheBoundToAnotherAccount,
        OidcPage,
        OidcValidating,
        OutOfWorkingHours
    }

    /// <summary>
    /// How the client logs in at the web service. None and Windows send the Windows credentials;
    /// the others send a bearer token.
    /// </summary>
    public enum Authenticator
    {
        None,
        Windows,
        Oidc,
        OAuth,
        ClientCredentials,
        BearerToken,
        IdmAzureAD,
        IdmGeneral
    }

    /// <summary>
    /// State of the SignalR connection that brings the server's messages.
    /// </summary>
    public enum SignalRConnectionState
    {
        Unknown,
        Connected,
        Disconnected,
        NoServer
    }
}
