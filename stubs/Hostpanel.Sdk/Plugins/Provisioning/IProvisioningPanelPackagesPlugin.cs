// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Results;

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>A provider that lists the packages a server offers.</summary>
public interface IProvisioningPanelPackagesPlugin
{
    /// <summary>The packages the server offers.</summary>
    Task<ValueResult<IReadOnlyList<PanelPackageDetails>, PanelRefusalReason>> ListPackagesAsync(
        PanelListPackagesContext context,
        CancellationToken ct);
}
