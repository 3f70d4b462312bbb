/*
 * An implementer exposes its ConversionEntryStatus read-only; the contract gives no setter.
 */
namespace LorvoDex.Server
{
    public interface IConversionEntry
    {
        ConversionEntryStatus Status { get; }
    }
}
