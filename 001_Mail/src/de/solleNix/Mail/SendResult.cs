namespace de.solleNix.Mail
{
    /// <summary>
    /// Outcome of a test message sent through a server.
    /// </summary>
    public enum SendResult
    {
        Success,
        SenderRefused,
        ReceiverRefused,
        NoLoginCredentialsSet,
        LoginNeccessaryOrNoSupportedMethods,
        InsecureConnection,
        ServerBadCredentials,
        ServerNotFound,
        Timeout,
        UnknownMailBeeException
    }
}
