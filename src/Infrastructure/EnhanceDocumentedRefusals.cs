/*
 * Maps each client operation to the HTTP error statuses the API documents as refusals for it,
 * through one switch over shared status arrays. Operations with identical sets reuse one array, so
 * editing an array changes every operation that points to it. Any operation value not named in the
 * switch throws instead of falling back to an empty set.
 */
using System.Net; using Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Enums;
namespace Renrelia.Hostpanel.Plugins.Enhance.Infrastructure;
/// <summary>The set of outright refusals the API documents for each operation—the only statuses the client accepts verbatim.</summary>
internal static class EnhanceDocumentedRefusals
{
    /// <summary>
    /// Only a version read maps here: an empty set means no status is accepted verbatim.
    /// </summary>
    private static readonly HttpStatusCode[] None = [];
    private static readonly HttpStatusCode[] Permission = [HttpStatusCode.Forbidden];
    private static readonly HttpStatusCode[] InputPermissionMissing = [HttpStatusCode.BadRequest, HttpStatusCode.Forbidden, HttpStatusCode.NotFound];
    private static readonly HttpStatusCode[] InputPermissionMissingExists = [HttpStatusCode.BadRequest, HttpStatusCode.Forbidden, HttpStatusCode.NotFound, HttpStatusCode.Conflict];
    /// <summary>
    /// Login create alone takes this set, which has Conflict but no NotFound.
    /// </summary>
    private static readonly HttpStatusCode[] InputPermissionExists = [HttpStatusCode.BadRequest, HttpStatusCode.Forbidden, HttpStatusCode.Conflict];
    private static readonly HttpStatusCode[] PermissionMissing = [HttpStatusCode.Forbidden, HttpStatusCode.NotFound];
    private static readonly HttpStatusCode[] Missing = [HttpStatusCode.NotFound];

    /// <summary>
    /// For example, MemberCreate gives 400, 403, 404 and 409, while MembersList gives only 403 and
    /// 404.
    /// </summary>
    public static IReadOnlyList<HttpStatusCode> Of(EnhanceOperation operation) => operation switch
    {
        EnhanceOperation.VersionRead => None,
        EnhanceOperation.LoginFind or EnhanceOperation.LoginLinkCreate => Permission,
        EnhanceOperation.CustomersCount or EnhanceOperation.CustomersList or EnhanceOperation.CustomerFind or EnhanceOperation.CustomerRead or EnhanceOperation.CustomerSuspend or EnhanceOperation.CustomerDelete or EnhanceOperation.OwnerSet or EnhanceOperation.SubscriptionsList or EnhanceOperation.SubscriptionChange or EnhanceOperation.BandwidthRead or EnhanceOperation.WebsitesList or EnhanceOperation.WebsiteCreate or EnhanceOperation.LoginPasswordSet => InputPermissionMissing,
        EnhanceOperation.CustomerCreate or EnhanceOperation.MemberCreate or EnhanceOperation.SubscriptionCreate => InputPermissionMissingExists,
        EnhanceOperation.LoginCreate => InputPermissionExists,
        EnhanceOperation.MembersList => PermissionMissing,
        EnhanceOperation.PlansList => Missing,
        _ => throw new ArgumentOutOfRangeException(nameof(operation), operation, "Unknown operation."),
    };
}
