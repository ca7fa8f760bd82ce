using System.Linq;
using Hostpanel.Sdk.Plugins.Provisioning;
using Renrelia.Hostpanel.Plugins.Enhance.Domain;

namespace Renrelia.Hostpanel.Plugins.Enhance.Application;

/// <summary>
/// Reads the panel's plans into the packages a provider lists.
/// </summary>
internal static class EnhancePackageMapper
{
    /// <summary>
    /// Plans without a name are skipped and a name is listed once. The limits are not read, so they are null
    /// rather than zero.
    /// </summary>
    public static IReadOnlyList<PanelPackageDetails> ToPackages(IEnumerable<EnhancePlan> plans) =>
        plans.Where(plan => !string.IsNullOrWhiteSpace(plan.Name))
            .DistinctBy(plan => plan.Name, StringComparer.Ordinal)
            .Select(plan => new PanelPackageDetails(plan.Name, null, null, null, null, null, null))
            .ToList();
}
