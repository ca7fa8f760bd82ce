namespace Renrelia.Hostpanel.Plugins.Enhance.Domain;

/// <summary>
/// Converts the megabytes the plan forms enter into the bytes Enhance stores.
/// </summary>
public static class EnhanceMegabytes
{
    /// <summary>
    /// The number of bytes in a megabyte: plans are sized in binary megabytes of 1024 × 1024 bytes, so one that offers 500 MB allows 524 288 000 bytes.
    /// </summary>
    public const long BytesPerMegabyte = 1_048_576;

    /// <summary>
    /// Converts a megabyte amount into bytes, where a missing amount — an unlimited one — stays missing.
    /// </summary>
    /// <param name="megabytes">The megabytes entered, or <see langword="null" /> for no limit.</param>
    /// <returns>The bytes the limit is, zero when no megabytes are due, or <see langword="null" /> for no limit, a negative amount or one too large to hold in bytes.</returns>
    public static long? ToBytes(long? megabytes) =>
        megabytes is >= 0 and <= long.MaxValue / BytesPerMegabyte
            ? megabytes.Value * BytesPerMegabyte
            : null;
}
