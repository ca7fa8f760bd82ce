// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>The client a service is provisioned for.</summary>
public sealed record PanelClient(string? Email, string? Name);
