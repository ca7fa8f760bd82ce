namespace Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Enums;

/// <summary>
/// Every endpoint this plugin calls, one name per operation.
/// </summary>
public enum EnhanceOperation
{
    /// <summary>The connectivity+auth probe for Test Connection — <c>GET /api/version</c>.</summary>
    VersionRead = 1,

    /// <summary>Customer count.</summary>
    CustomersCount = 2,

    /// <summary>Every customer page.</summary>
    CustomersList = 3,

    /// <summary>One customer by NAME — <c>GET /api/customers?search=…</c>.</summary>
    CustomerFind = 4,

    /// <summary>One customer by id — <c>GET /api/customers/{customerId}</c>.</summary>
    CustomerRead = 5,

    /// <summary>Create — <c>POST /api/customers</c>.</summary>
    CustomerCreate = 6,

    /// <summary>Suspend AND resume — <c>PUT /api/customers/{id}/suspended</c>.</summary>
    CustomerSuspend = 7,

    /// <summary>Delete a customer — <c>DELETE /api/customers/{id}</c>.</summary>
    CustomerDelete = 8,

    /// <summary>Create a login — <c>POST /api/customers/{id}/logins</c>.</summary>
    LoginCreate = 9,

    /// <summary>A login's id by email — <c>GET /api/customers/{id}/logins?email=…</c>.</summary>
    LoginFind = 10,

    /// <summary>Every member of a customer — <c>GET /api/customers/{id}/members</c>.</summary>
    MembersList = 11,

    /// <summary>Create a member — <c>POST /api/customers/{id}/members</c>.</summary>
    MemberCreate = 12,

    /// <summary>Set the member as the customer's owner — <c>PUT …/members/{id}/owner</c>.</summary>
    OwnerSet = 13,

    /// <summary>Mint an auto-authentication link — <c>POST /api/customers/{id}/members/{id}/login-link</c> with the body <c>{}</c>.</summary>
    LoginLinkCreate = 14,

    /// <summary>Set a login's password.</summary>
    LoginPasswordSet = 22,

    /// <summary>The plan catalogue.</summary>
    PlansList = 15,

    /// <summary>One customer's subscriptions.</summary>
    SubscriptionsList = 16,

    /// <summary>Add a subscription — <c>POST /api/customers/{id}/subscriptions</c>.</summary>
    SubscriptionCreate = 17,

    /// <summary>Change plan — <c>PUT /api/customers/{id}/subscriptions/{id}/plan</c> (403 = plan_change_not_allowed).</summary>
    SubscriptionChange = 18,

    /// <summary>Attributed bandwidth — <c>GET /api/customers/{id}/subscriptions/{id}/bandwidth</c>, bytes.</summary>
    BandwidthRead = 19,

    /// <summary>A customer's websites — <c>GET /api/customers/{id}/websites</c>.</summary>
    WebsitesList = 20,

    /// <summary>Add a website — <c>POST /api/customers/{id}/websites</c>.</summary>
    WebsiteCreate = 21,
}
