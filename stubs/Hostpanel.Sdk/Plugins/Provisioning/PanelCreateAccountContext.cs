// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.
using Hostpanel.Sdk.Plugins.Enums;

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>What the host asks an account to be created with.</summary>
public sealed record PanelCreateAccountContext(
    PanelServerConnection Server,
    PanelService Service,
    PanelClient Client,
    PanelPackageDetails Package,
    string Username,
    string DomainName,
    string Password,
    PanelAccountLevel? Level = null);
