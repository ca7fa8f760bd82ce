using Renrelia.Hostpanel.Plugins.Enhance.Domain; using Renrelia.Hostpanel.Plugins.Enhance.Domain.Enums; using Renrelia.Hostpanel.Plugins.Enhance.Domain.Exceptions; using Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Configuration; using Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Dtos;
namespace Renrelia.Hostpanel.Plugins.Enhance.Infrastructure;
/// <summary>Wire → domain. Nothing above the transport ever sees a DTO.</summary>
internal static class EnhanceWireMapper
{
    public static EnhanceMember ToMember(EnhanceMemberWire wire) => new(wire.Id, wire.LoginId);

    public static EnhanceLogin ToLogin(EnhanceLoginWire wire) => new(wire.Id, wire.Email);

    public static EnhancePlan ToPlan(EnhancePlanWire wire) => new(wire.Id, wire.Name);

    /// <summary>
    /// A deleted subscription is not a subscription: its id survives and must be absent from the list, or
    /// it resolves to "no plan" instead of an error. The status comes from the panel, so an unknown value
    /// is a protocol defect, never silence.
    /// </summary>
    public static EnhanceSubscription? ToSubscription(EnhanceSubscriptionWire wire)
    {
        // Deleted is checked before the resources are read, so a deleted subscription is never
        // mapped at all.
        if (IsDeleted(wire.Status))
        {
            // Callers must drop nulls when mapping a list.
            return null;
        }

        // Resource names match case-sensitively and the first match wins. A missing entry passes
        // null to ToBytes.
        var diskspace = wire.Resources.FirstOrDefault(resource => string.Equals(resource.Name, EnhanceWireNames.ResourceDiskSpace, StringComparison.Ordinal));
        var transfer = wire.Resources.FirstOrDefault(resource => string.Equals(resource.Name, EnhanceWireNames.ResourceTransfer, StringComparison.Ordinal));
        // Usage comes only from diskspace. Transfer contributes just its total.
        return new EnhanceSubscription(wire.Id, wire.PlanName, EnhanceMegabytes.ToBytes(diskspace?.Usage), EnhanceMegabytes.ToBytes(diskspace?.Total), EnhanceMegabytes.ToBytes(transfer?.Total));
    }

    /// <summary>A deleted organisation is no customer, so it reads as none, as a missing one does.</summary>
    public static EnhanceCustomer? ToCustomer(EnhanceOrgWire wire) => IsDeleted(wire.Status)
        ? null
        : new EnhanceCustomer(wire.Id, wire.Name, wire.Status == EnhanceWireNames.StatusSuspended, wire.OwnerId, wire.OwnerLoginId);

    /// <summary>A deleted site has nothing the panel can serve, so it never becomes a fact to act on.</summary>
    public static EnhanceWebsite? ToWebsite(EnhanceWebsiteWire wire) => IsDeleted(wire.Status)
        ? null
        : new EnhanceWebsite(wire.Id, wire.Domain.Domain);

    /// <summary>
    /// The match is exact and case-sensitive, so "Active" throws like any unknown value. A new
    /// panel status must join an arm, or every read carrying it fails.
    /// </summary>
    private static bool IsDeleted(string status) => status switch
    {
        EnhanceWireNames.StatusDeleted => true,
        EnhanceWireNames.StatusActive or EnhanceWireNames.StatusSuspended or EnhanceWireNames.StatusDisabled => false,
        _ => throw new EnhanceProtocolException(EnhanceFailureKind.MalformedAnswer, "The panel wrote an object status the plugin does not know."),
    };
}
