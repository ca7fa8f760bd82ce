namespace Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Configuration;

/// <summary>
/// The query-string keys of the Enhance API, named once INSIDE the transport.
/// </summary>
internal static class EnhanceQueryKeys
{
    /// <summary>
    /// Offset and Limit together page each list walk; Limit carries the client's PageSize, or 1 for
    /// the customer count.
    /// </summary>
    public const string Offset = "offset";

    public const string Limit = "limit";

    public const string Search = "search";

    public const string Force = "force";

    public const string OrgId = "orgId";

    /// <summary>
    /// The literal for a true boolean query value.
    /// </summary>
    public const string True = "true";
}
