// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>An account to sign in to.</summary>
public sealed record PanelSsoContext(PanelServerConnection Server, PanelService Service);
