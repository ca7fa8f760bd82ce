// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.
using Hostpanel.Sdk.Plugins.Enums;

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>An account as a panel lists it.</summary>
public sealed record PanelAccount(
    string Reference,
    string? Domain,
    PanelAccountStatus Status,
    string? PlanName,
    string ControlPanelUrl);
