namespace Renrelia.Hostpanel.Plugins.Enhance.Domain;

/// <summary>
/// Reads the external reference stored against an order.
/// </summary>
/// <remarks>
/// <para>
/// A reference that is not a well-formed id is treated as none rather than looked up, since it could never match one.
/// </para>
/// <para>
/// <see cref="Format" /> is the reverse, writing an id in the form it is read in.
/// </para>
/// </remarks>
public static class EnhanceReference
{
    /// <summary>
    /// The form ids are read and written in: lower-case, hyphen-grouped and unbraced.
    /// </summary>
    private const string GuidFormat = "D";

    /// <summary>
    /// The length of such an id, without its braces.
    /// </summary>
    private const int ReferenceLength = 36;

    /// <summary>
    /// Reads an order's reference, where nothing at all is no customer rather than an error.
    /// </summary>
    /// <param name="reference">The reference the order carries, or <see langword="null" /> for none.</param>
    /// <param name="id">The customer the reference names, when there is one.</param>
    /// <returns><see langword="true" /> when the reference names a customer.</returns>
    public static bool TryParse(string? reference, out Guid id)
    {
        // The length test turns away braced, parenthesised or oversized input before parsing. The
        // all-zero id is refused as well, so it reads as no reference.
        if (reference?.Length == ReferenceLength && Guid.TryParseExact(reference, GuidFormat, out id) && id != Guid.Empty)
        {
            return true;
        }

        // Set here because the length test can stop before TryParseExact assigns id; callers get
        // Guid.Empty on every false.
        id = Guid.Empty;

        return false;
    }

    /// <summary>
    /// Writes an id the way Enhance expects to be given one.
    /// </summary>
    /// <param name="id">The customer's id.</param>
    /// <returns>The id in <see cref="GuidFormat" />.</returns>
    public static string Format(Guid id) => id.ToString(GuidFormat);
}
