using System.Security.Principal;

internal static class RegistrySidResolver
{
    internal static IdentityReference acb(NTAccount account)
    {
        return account.Translate(typeof(SecurityIdentifier));
    }
}
