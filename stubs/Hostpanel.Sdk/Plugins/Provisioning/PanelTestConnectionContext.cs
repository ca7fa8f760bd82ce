// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>A server whose connection is tested.</summary>
public sealed record PanelTestConnectionContext(PanelServerConnection Server);
