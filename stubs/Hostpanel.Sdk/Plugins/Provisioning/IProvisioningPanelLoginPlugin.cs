// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Results;

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>A provider that hands out login details and sign-in links.</summary>
public interface IProvisioningPanelLoginPlugin
{
    /// <summary>What the account's owner signs in with.</summary>
    Task<ValueResult<PanelLoginDetails, PanelRefusalReason>> GetLoginDetailsAsync(
        PanelAccountContext context,
        CancellationToken ct);

    /// <summary>A link that signs the account's owner in.</summary>
    Task<PanelSsoResult> CreateSsoLinkAsync(PanelSsoContext context, CancellationToken ct);
}
