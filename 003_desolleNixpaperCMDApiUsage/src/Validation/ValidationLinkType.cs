/*
 * Says how validator outcomes combine: not at all, AND, or OR.
 */
namespace de.solleNix.paperCMD.Api.Usage.Validation
{
    public enum ValidationLinkType
    {
        NONE,
        AND,
        OR
    }
}
