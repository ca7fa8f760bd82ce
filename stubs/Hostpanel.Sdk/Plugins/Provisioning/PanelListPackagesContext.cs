// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>A server whose packages are listed.</summary>
public sealed record PanelListPackagesContext(PanelServerConnection Server);
