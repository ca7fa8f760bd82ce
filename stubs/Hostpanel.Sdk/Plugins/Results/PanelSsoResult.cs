// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.
using Hostpanel.Sdk.Plugins.Enums;

namespace Hostpanel.Sdk.Plugins.Results;

/// <summary>A sign-in link, or why there is none.</summary>
public sealed record PanelSsoResult(PanelResultKind Kind, string? Url = null, PanelRefusalReason? Reason = null)
{
    /// <summary>The link was issued.</summary>
    public static PanelSsoResult Issued(string url) => new(PanelResultKind.Issued, url);

    /// <summary>The account is not on the panel.</summary>
    public static PanelSsoResult NotFound() => new(PanelResultKind.NotFound);

    /// <summary>The link was refused.</summary>
    public static PanelSsoResult Refused(PanelRefusalReason reason) => new(PanelResultKind.Refused, Reason: reason);
}
