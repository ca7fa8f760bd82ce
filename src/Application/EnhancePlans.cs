using System.Net;
using Renrelia.Hostpanel.Plugins.Enhance.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.Enhance.Domain;

namespace Renrelia.Hostpanel.Plugins.Enhance.Application;

/// <summary>
/// The panel's plans, which name a package on the provider and which a subscription is taken under.
/// </summary>
internal static class EnhancePlans
{
    /// <summary>
    /// The plan by its exact name, or 404 when the panel holds none by that name.
    /// </summary>
    public static async Task<EnhanceReply<EnhancePlan>> FindAsync(IEnhanceApi api, string name, CancellationToken ct)
    {
        var plans = await api.ListPlansAsync(ct);
        if (!plans.TryGetValue(out var packages))
        {
            // A failed listing passes on its own status, so only a 404 from the match below means
            // no plan by that name.
            return EnhanceReply<EnhancePlan>.Failure(plans.Status);
        }
        // The match is ordinal and case-sensitive. If several plans share a name, the first one
        // listed is used.
        var plan = packages.FirstOrDefault(candidate => string.Equals(candidate.Name, name, StringComparison.Ordinal));
        return plan is null ? EnhanceReply<EnhancePlan>.Failure(HttpStatusCode.NotFound) : EnhanceReply<EnhancePlan>.Success(plan, plans.Status);
    }
}
