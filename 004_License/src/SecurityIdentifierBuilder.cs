using System.Security.Principal;

internal static class SecurityIdentifierBuilder
{
    internal static SecurityIdentifier abj(WellKnownSidType type, SecurityIdentifier domainSid)
    {
        return new SecurityIdentifier(type, domainSid);
    }
}
