namespace de.solleNix.Mail
{
    /// <summary>
    /// Server settings that are set by chaining.
    /// </summary>
    public interface IBaseServer
    {
        IBaseServer ChainSetCredentials(string userName, string passWord);

        IBaseServer ChainSetServer(string server, int port);

        IEmailServer ChainConfigureConnection(SecurityProtocol securityProtocol, SslStartupMode sslStartupMode);

        IEmailServer ChainConfigureAuthentication(AuthenticationMethods authentificationMethods);
    }
}
