using System.Linq;

namespace de.solleNix.paperCMD.Common
{
    public static class AssignedForExtension
    {
        /// <summary>
        /// True when the value carries at least one of the given flags.
        /// </summary>
        public static bool AnyFlagsSet(this AssignedFor value, AssignedFor[] flags)
        {
            return flags.Any(f => (value & f) != 0);
        }
    }
}
