/*
 * Lists eleven status values a conversion entry can report, numbered implicitly from NOT_READY at
 * 0.
 */
namespace LorvoDex.Server
{
    public enum ConversionEntryStatus
    {
        NOT_READY,
        MISSING,
        OK,
        DOWNLOADING,
        UNKNOWN,
        PENDING_DOWNLOAD,
        ABORT,
        WAIT_FOR_CONVERSION,
        CONVERTING,
        CONVERTED,
        FAILED
    }
}
