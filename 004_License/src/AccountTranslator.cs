using System;
using System.Security.Principal;

internal static class AccountTranslator
{
    internal static IdentityReference abt(SecurityIdentifier sid, Type targetType)
    {
        return sid.Translate(targetType);
    }
}
