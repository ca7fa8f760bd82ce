// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Results;

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>How a create ended: the reference and address of the account, or why it was refused.</summary>
public sealed record PanelCreateResult(
    PanelResultKind Kind,
    string? RemoteId = null,
    string? Domain = null,
    string? ControlPanelUrl = null,
    PanelRefusalReason? Reason = null)
{
    /// <summary>The account was created.</summary>
    public static PanelCreateResult Created(string remoteId, string controlPanelUrl) =>
        new(PanelResultKind.Created, remoteId, ControlPanelUrl: controlPanelUrl);

    /// <summary>The account was there already.</summary>
    public static PanelCreateResult AlreadyExists(string remoteId, string? domain, string controlPanelUrl) =>
        new(PanelResultKind.AlreadyExists, remoteId, domain, controlPanelUrl);

    /// <summary>The create was refused.</summary>
    public static PanelCreateResult Refused(PanelRefusalReason reason) => new(PanelResultKind.Refused, Reason: reason);
}
