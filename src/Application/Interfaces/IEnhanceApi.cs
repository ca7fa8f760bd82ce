using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Renrelia.Hostpanel.Plugins.Enhance.Domain;

namespace Renrelia.Hostpanel.Plugins.Enhance.Application.Interfaces;

/// <summary>
/// The seam over Enhance's REST API.
///
/// REFUSALS ARE NOT EXCEPTIONS. Every verb returns the status with its answer
/// because the lifecycle needs them differently — a 404 on suspend means "nothing
/// to do", the same 404 on provision is a failure, a 403 means "already suspended",
/// a 400 means the configuration must be fixed — and burying them in exceptions
/// would make every facade catch the same HttpRequestException and reread its
/// message to tell them apart.
/// </summary>
public interface IEnhanceApi
{
    /// <summary>The address of the control panel the customers are sent to.</summary>
    string ControlPanelUrl { get; }

    /// <summary>Validation + connectivity probe — <c>GET /api/version</c>.</summary>
    Task<EnhanceReply<string>> GetVersionAsync(CancellationToken ct);

    /// <summary>Total customer count — <c>GET /api/customers?limit=1</c>.</summary>
    Task<EnhanceReply<int>> CountCustomersAsync(CancellationToken ct);

    /// <summary>
    /// Every customer, walked across pages.
    /// </summary>
    Task<EnhanceReply<IReadOnlyList<EnhanceCustomer>>> ListCustomersAsync(CancellationToken ct);

    /// <summary>
    /// One customer by NAME — <c>GET /api/customers?search=…</c>.
    /// </summary>
    Task<EnhanceReply<EnhanceCustomer>> FindCustomerAsync(string name, CancellationToken ct);

    /// <summary>
    /// One customer by id — <c>GET /api/customers/{customerId}</c>. Unlike
    /// <see cref="CountCustomersAsync"/> (the GLOBAL customer count) this is scoped
    /// to the ONE customer.
    /// </summary>
    Task<EnhanceReply<EnhanceCustomer>> GetCustomerAsync(Guid customerId, CancellationToken ct);

    /// <summary>
    /// Create a customer — <c>POST /api/customers</c>; answers the new id.
    /// </summary>
    Task<EnhanceReply<Guid>> CreateCustomerAsync(string name, CancellationToken ct);

    /// <summary>
    /// Suspend or resume — <c>PUT /api/customers/{id}/suspended</c>.
    /// 403 = already in that state, 404 = unknown.
    /// </summary>
    Task<HttpStatusCode> SetSuspendedAsync(Guid customerId, bool suspended, CancellationToken ct);

    /// <summary>
    /// Delete a customer — <c>DELETE /api/customers/{id}</c>. 404 = unknown.
    /// </summary>
    Task<HttpStatusCode> DeleteCustomerAsync(Guid customerId, CancellationToken ct);

    /// <summary>
    /// Create a login — <c>POST /api/customers/{id}/logins</c>. Answers the new id.
    /// </summary>
    Task<EnhanceReply<Guid>> CreateLoginAsync(Guid customerId, EnhanceNewLogin login, CancellationToken ct);

    /// <summary>
    /// One login's id by email (<c>GET …/logins?email=…</c>). 404 = the login (or
    /// the customer, which the caller cannot tell apart) is unknown.
    /// </summary>
    Task<EnhanceReply<Guid>> FindLoginAsync(Guid customerId, string email, CancellationToken ct);

    /// <summary>
    /// Every login on the customer, walked pages.
    /// </summary>
    Task<EnhanceReply<IReadOnlyList<EnhanceLogin>>> ListLoginsAsync(Guid customerId, CancellationToken ct);

    /// <summary>
    /// Every member on the customer, walked pages — the source of which member is
    /// the customer's Owner.
    /// </summary>
    Task<EnhanceReply<IReadOnlyList<EnhanceMember>>> ListMembersAsync(Guid customerId, CancellationToken ct);

    /// <summary>
    /// Create a member — <c>POST /api/customers/{id}/members</c>.
    /// </summary>
    Task<EnhanceReply<Guid>> CreateMemberAsync(Guid customerId, Guid loginId, CancellationToken ct);

    /// <summary>
    /// Make the member the customer's Owner — <c>PUT
    /// /api/customers/{id}/members/{memberId}/owner</c>.
    /// </summary>
    Task<HttpStatusCode> SetOwnerAsync(Guid customerId, Guid memberId, CancellationToken ct);

    /// <summary>
    /// Set a login's password. 400 = an unusable password (missing or over
    /// <see cref="EnhanceLimits.PasswordMaxLength"/>); 404 = unknown login.
    /// </summary>
    Task<HttpStatusCode> SetLoginPasswordAsync(Guid loginId, string password, CancellationToken ct);

    /// <summary>
    /// Mint a login link — <c>POST /api/customers/{id}/members/{memberId}/login-link</c>
    /// with the body <c>{}</c>.
    /// </summary>
    Task<EnhanceReply<string>> CreateLoginLinkAsync(Guid customerId, Guid memberId, CancellationToken ct);

    /// <summary>
    /// The plan catalog — <c>GET /api/plans</c>.
    /// </summary>
    Task<EnhanceReply<IReadOnlyList<EnhancePlan>>> ListPlansAsync(CancellationToken ct);

    /// <summary>
    /// Every subscription on the customer, walked pages (<c>GET
    /// /api/customers/{id}/subscriptions</c>).
    /// </summary>
    Task<EnhanceReply<IReadOnlyList<EnhanceSubscription>>> ListSubscriptionsAsync(Guid customerId,
        CancellationToken ct);

    /// <summary>
    /// Create a subscription — <c>POST /api/customers/{id}/subscriptions</c>;
    /// answers the new id. 404 = unknown customer OR unknown plan.
    /// </summary>
    Task<EnhanceReply<int>> CreateSubscriptionAsync(Guid customerId, int planId, CancellationToken ct);

    /// <summary>
    /// Change a subscription's plan — <c>PUT /api/customers/{id}/subscriptions/{id}/plan</c>.
    /// 404 = unknown; 403 = <c>plan_change_not_allowed</c>.
    /// </summary>
    Task<HttpStatusCode> ChangePlanAsync(Guid customerId, int subscriptionId, int planId,
        CancellationToken ct);

    /// <summary>
    /// Bandwidth attributed to the subscription, bytes —
    /// <c>GET /api/customers/{id}/subscriptions/{id}/bandwidth</c>.
    /// </summary>
    Task<EnhanceReply<long>> GetBandwidthAsync(Guid customerId, int subscriptionId, CancellationToken ct);

    /// <summary>
    /// The customer's websites, walked pages.
    /// </summary>
    Task<EnhanceReply<IReadOnlyList<EnhanceWebsite>>> ListWebsitesAsync(Guid customerId, CancellationToken ct);

    /// <summary>
    /// Create a website — <c>POST /api/customers/{id}/websites</c>; answers the new
    /// id. 400 = the (hostname, subscription) pair is unacceptable; 404 = the
    /// subscription does not exist.
    /// </summary>
    Task<EnhanceReply<Guid>> CreateWebsiteAsync(Guid customerId, string domain, int subscriptionId,
        CancellationToken ct);
}
