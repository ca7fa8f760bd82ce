// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>Whether each name is acceptable.</summary>
public sealed record PanelAccountNamesCheck(bool Username, bool Domain);
