// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>A panel server as the host saved it.</summary>
public sealed record PanelServerConnection(
    string ServerId,
    string Hostname,
    string? PublicHostname,
    string? IpAddress,
    int? Port,
    bool UseSsl,
    string ApiToken,
    string? AccountId);
