// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>An account to give a new password.</summary>
public sealed record PanelChangePasswordContext(
    PanelServerConnection Server,
    PanelService Service,
    string NewPassword);
