using System.Net;
using Hostpanel.Sdk.Plugins.Enums;

namespace Renrelia.Hostpanel.Plugins.Enhance.Application;

/// <summary>
/// The single HTTP-status mapping for EVERY refusal the panel plugin produces —
/// the failure kind is passed in by the CALLER (each seam method knows why it is
/// refusing) instead of being classified by rereading the cached message. Every
/// method shares the 403 rule of <c>Shared</c> and maps the remaining statuses
/// for its own resource.
/// </summary>
internal static class EnhanceRefusals
{
    /// <summary>
    /// Customer-resource refusals: a 400 points the customer at the configuration.
    /// </summary>
    public static PanelRefusalReason ForCustomer(HttpStatusCode status)
        => Shared(status) ?? (status == HttpStatusCode.BadRequest
            ? PanelRefusalReason.FixConfiguration : PanelRefusalReason.NotAvailable);

    /// <summary>
    /// The login user-menu action. Deliberately without the website's
    /// FixDomain on 400 — it refuses in the customer's own Enhance login record,
    /// which shares nothing with the configured domain.
    /// </summary>
    public static PanelRefusalReason ForLogin(HttpStatusCode status)
        => Shared(status) ?? (status == HttpStatusCode.BadRequest
            ? PanelRefusalReason.RetryDifferentParameters : PanelRefusalReason.NotAvailable);

    /// <summary>
    /// The client action "change password": a 400 (<c>password_too_weak</c>)
    /// is a value the customer retypes, not something changed in the configuration.
    /// </summary>
    public static PanelRefusalReason ForPasswordChange(HttpStatusCode status)
        => Shared(status) ?? (status == HttpStatusCode.BadRequest
            ? PanelRefusalReason.RetryDifferentParameters : PanelRefusalReason.NotAvailable);

    /// <summary>
    /// Subscription refusals: a 400 points at the configured plan, a 404 means the
    /// customer or the plan is unknown.
    /// </summary>
    public static PanelRefusalReason ForSubscription(HttpStatusCode status)
        => Shared(status) ?? (status == HttpStatusCode.BadRequest
            ? PanelRefusalReason.FixPlan
            : status == HttpStatusCode.NotFound
                ? PanelRefusalReason.UnknownEntity : PanelRefusalReason.NotAvailable);

    /// <summary>
    /// The client action <c>change-subscription</c>: a 400 or a 404 both mean the
    /// target subscription or plan is unknown.
    /// </summary>
    public static PanelRefusalReason ForPlanChange(HttpStatusCode status)
        => Shared(status) ?? (status == HttpStatusCode.BadRequest
            || status == HttpStatusCode.NotFound
            ? PanelRefusalReason.UnknownEntity : PanelRefusalReason.NotAvailable);

    /// <summary>
    /// The (hostname, subscription) pair. A 400 points the customer at the domain;
    /// every other status is the server's.
    /// </summary>
    public static PanelRefusalReason ForWebsite(HttpStatusCode status)
        => Shared(status) ?? (status == HttpStatusCode.BadRequest
            ? PanelRefusalReason.FixDomain : PanelRefusalReason.NotAvailable);

    /// <summary>
    /// Every other refusal: only the shared statuses are mapped, the rest is not
    /// available.
    /// </summary>
    public static PanelRefusalReason ForOther(HttpStatusCode status)
        => Shared(status) ?? PanelRefusalReason.NotAvailable;

    /// <summary>
    /// Status codes that mean the same on every method, or <c>null</c> when it does
    /// not.
    /// </summary>
    private static PanelRefusalReason? Shared(HttpStatusCode status)
        // 403 is the enhance "no_next_action" case (an insufficient role, a link
        // already used up), the same meaning NoAction carries toward the customer.
        => status == HttpStatusCode.Forbidden ? PanelRefusalReason.NoAction : null;
}
