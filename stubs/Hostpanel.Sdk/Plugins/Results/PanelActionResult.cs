// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.
using Hostpanel.Sdk.Plugins.Enums;

namespace Hostpanel.Sdk.Plugins.Results;

/// <summary>How an action on an account ended.</summary>
public sealed record PanelActionResult(PanelResultKind Kind, PanelRefusalReason? Reason = null)
{
    /// <summary>The action was carried out.</summary>
    public static PanelActionResult Done() => new(PanelResultKind.Done);

    /// <summary>The account was in that state already.</summary>
    public static PanelActionResult AlreadyDone() => new(PanelResultKind.AlreadyDone);

    /// <summary>The account is not on the panel.</summary>
    public static PanelActionResult NotFound() => new(PanelResultKind.NotFound);

    /// <summary>The action was refused.</summary>
    public static PanelActionResult Refused(PanelRefusalReason reason) => new(PanelResultKind.Refused, reason);
}
