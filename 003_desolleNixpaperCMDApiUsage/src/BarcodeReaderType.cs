/*
 * Lists barcode symbologies, each with its own power-of-two value so several can be combined with
 * bitwise OR. None is zero, and no member uses 512, 1024, 2048 or 8192.
 */
namespace de.solleNix.paperCMD.Api.Usage
{
    public enum BarcodeReaderType
    {
        None = 0,
        Industrial2of5 = 1,
        Inverted2of5 = 2,
        Interleaved2of5 = 4,
        Iata2of5 = 8,
        Matrix2of5 = 16,
        Code39 = 32,
        Codeabar = 64,
        BcdMatrix = 128,
        DataLogic2of5 = 256,
        Code128 = 4096,
        CODE93 = 16384,
        EAN13 = 32768,
        UPCA = 65536,
        EAN8 = 131072,
        UPCE = 262144,
        ADD5 = 524288,
        ADD2 = 1048576,
    }
}
