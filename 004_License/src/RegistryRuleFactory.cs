using System.Security.AccessControl;
using System.Security.Principal;

internal static class RegistryRuleFactory
{
    internal static RegistryAccessRule acd(IdentityReference identity, RegistryRights rights, InheritanceFlags inheritance, PropagationFlags propagation, AccessControlType type)
    {
        return new RegistryAccessRule(identity, rights, inheritance, propagation, type);
    }
}
