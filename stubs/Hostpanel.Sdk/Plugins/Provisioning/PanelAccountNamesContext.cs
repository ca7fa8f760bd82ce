// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.
using Hostpanel.Sdk.Plugins.Enums;

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>A username and domain to check for a use.</summary>
public sealed record PanelAccountNamesContext(PanelAccountNameUse Use, string? Username, string? DomainName);
