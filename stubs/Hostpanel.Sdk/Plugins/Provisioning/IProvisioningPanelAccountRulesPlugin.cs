// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>A provider that checks account names against its panel's rules.</summary>
public interface IProvisioningPanelAccountRulesPlugin
{
    /// <summary>Whether the username and domain are acceptable for the use.</summary>
    Task<PanelAccountNamesCheck> CheckAccountNamesAsync(PanelAccountNamesContext context, CancellationToken ct);
}
