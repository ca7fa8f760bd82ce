// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>One existing account on one server.</summary>
public sealed record PanelAccountContext(PanelServerConnection Server, PanelService Service);
