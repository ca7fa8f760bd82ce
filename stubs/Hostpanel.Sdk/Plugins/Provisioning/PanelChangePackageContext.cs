// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>An account to move to another package.</summary>
public sealed record PanelChangePackageContext(
    PanelServerConnection Server,
    PanelService Service,
    PanelPackageDetails Package);
