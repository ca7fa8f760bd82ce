using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Provisioning;
using Renrelia.Hostpanel.Plugins.Enhance.Domain;

namespace Renrelia.Hostpanel.Plugins.Enhance.Application;

/// <summary>
/// Reads what Enhance holds of an account into the SDK's account and usage shapes, which are what Hostpanel persists.
/// </summary>
internal static class EnhanceAccountMapper
{
    public static PanelAccount ToAccount(EnhanceCustomer customer, EnhanceWebsite? website, EnhanceSubscription? subscription, string controlPanelUrl)
    {
        // Only two states are read: any suspension reads as Suspended, and everything else reads
        // as Active.
        var status = customer.IsSuspended ? PanelAccountStatus.Suspended : PanelAccountStatus.Active;
        // A missing website or subscription leaves the domain or plan name null, not empty.
        return new PanelAccount(EnhanceReference.Format(customer.Id), website?.Domain, status, subscription?.PlanName, controlPanelUrl);
    }

    /// <summary>
    /// Bandwidth used comes from the caller, not from the subscription. With no subscription, every
    /// other figure is null.
    /// </summary>
    public static PanelUsage ToUsage(EnhanceSubscription? subscription, long? bandwidthUsedBytes, DateTimeOffset readAt) =>
        new(subscription?.DiskUsedBytes, subscription?.DiskLimitBytes, bandwidthUsedBytes, subscription?.TrafficLimitBytes, readAt);
}
