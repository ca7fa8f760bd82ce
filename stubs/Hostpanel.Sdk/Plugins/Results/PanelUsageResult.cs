// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Provisioning;

namespace Hostpanel.Sdk.Plugins.Results;

/// <summary>An account's usage, or why it could not be read.</summary>
public sealed record PanelUsageResult(PanelResultKind Kind, PanelUsage? Usage = null, PanelRefusalReason? Reason = null)
{
    /// <summary>The usage was read.</summary>
    public static PanelUsageResult Read(PanelUsage usage) => new(PanelResultKind.Read, usage);

    /// <summary>The account is not on the panel.</summary>
    public static PanelUsageResult NotFound() => new(PanelResultKind.NotFound);

    /// <summary>The read was refused.</summary>
    public static PanelUsageResult Refused(PanelRefusalReason reason) => new(PanelResultKind.Refused, Reason: reason);
}
