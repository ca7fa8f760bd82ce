// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>The host's service an account belongs to, with the reference the panel handed back for it.</summary>
public sealed record PanelService(string ServiceId, string? ProvisioningRef);
