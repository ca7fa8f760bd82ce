// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>An account to terminate.</summary>
public sealed record PanelTerminateContext(PanelServerConnection Server, PanelService Service);
