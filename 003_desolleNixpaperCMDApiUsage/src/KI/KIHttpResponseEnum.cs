/*
 * Names the possible outcomes of a KI HTTP response, plus an Uninitialized value.
 */
namespace de.solleNix.paperCMD.Api.Usage.KI
{
    public enum KIHttpResponseEnum
    {
        InvalidApiKey,
        ModelNotAccessible,
        Success,
        CurrentlyUnavaible,
        Forbidden,
        IncorrectRequest,
        UnexpectedError,
        ToManyRequests,
        Uninitialized
    }
}
