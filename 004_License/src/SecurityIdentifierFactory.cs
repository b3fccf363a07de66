using System.Security.Principal;

internal static class SecurityIdentifierFactory
{
    internal static SecurityIdentifier abh(string sid)
    {
        return new SecurityIdentifier(sid);
    }
}
