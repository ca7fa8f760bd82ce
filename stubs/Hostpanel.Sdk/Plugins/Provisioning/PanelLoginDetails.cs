// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>What a client signs in to the panel with.</summary>
public sealed record PanelLoginDetails(
    string Username,
    string? Password,
    string? Domain,
    string? IpAddress,
    string ControlPanelUrl);
