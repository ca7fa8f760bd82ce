// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.
using Hostpanel.Sdk.Plugins.Enums;

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>A page of a server's accounts, after the cursor of the page before.</summary>
public sealed record PanelListAccountsContext(
    PanelServerConnection Server,
    string? Cursor = null,
    PanelAccountLevel? Level = null);
