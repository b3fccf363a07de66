using System.Security.AccessControl;
using System.Security.Principal;

internal static class FileRuleFactory
{
    internal static FileSystemAccessRule abl(SecurityIdentifier identity, FileSystemRights rights, InheritanceFlags inheritance, PropagationFlags propagation, AccessControlType type)
    {
        return new FileSystemAccessRule(identity, rights, inheritance, propagation, type);
    }
}
