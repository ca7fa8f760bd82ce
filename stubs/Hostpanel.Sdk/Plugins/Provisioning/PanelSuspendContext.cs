// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>An account to suspend.</summary>
public sealed record PanelSuspendContext(PanelServerConnection Server, PanelService Service);
