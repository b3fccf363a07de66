namespace de.solleNix.paperCMD.Common
{
    /// <summary>
    /// What a setting or a filing is assigned to: a marker colour slot, a barcode, each page, the
    /// recognized fallback, a failed validation or a naming part.
    /// </summary>
    [System.Flags]
    public enum AssignedFor
    {
        Universal = 0,
        NewDocument = 1,
        CompletelyOnePage = 2,
        ContinueAfter = 4,
        Index0 = 8,
        Index1 = 16,
        Index2 = 32,
        BarcodeType = 64,
        EachPage = 128,
        Recognized = 256,
        ResultValidationFailure = 512,
        BaseNamingPart = 1024
    }
}
