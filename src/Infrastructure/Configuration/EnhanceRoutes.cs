/*
 * Builds API paths relative to the endpoint's API root by putting ids into fixed segments, and
 * appends encoded query strings to them. Guid ids appear in their default hyphenated form, and no
 * path starts with a slash, since Uri resolution would then drop the api/ segment of the root.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using global::Hostpanel.Sdk.Plugins.Provisioning;

namespace Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Configuration;

/// <summary>
/// The control plane's API routes, relative to <see cref="EnhanceEndpoint.ApiRoot" />.
/// </summary>
internal static class EnhanceRoutes
{
    public const string Version = "version";
    public const string Logins = "logins";

    private const string Orgs = "orgs";
    private const string Customers = "customers";
    private const string Members = "members";
    private const string Subscriptions = "subscriptions";

    public static string CustomersOf(Guid organisation)           // GET    /orgs/{id}/customers
        => $"{Orgs}/{organisation}/{Customers}";

    public static string Org(Guid id)                             // PUT    /orgs/{id}
        => $"{Orgs}/{id}";

    public static string LoginsOf(Guid id)                        // GET    /orgs/{id}/logins
        => $"{Orgs}/{id}/{Logins}";

    public static string MembersOf(Guid id)                       // POST   /orgs/{id}/members
        => $"{Orgs}/{id}/{Members}";

    public static string OwnerOf(Guid id)                         // POST   /orgs/{id}/owner
        => $"{Orgs}/{id}/owner";

    public static string LoginLinkOf(Guid id, Guid member)        // GET    /orgs/{id}/members/{m}/sso
        => $"{Orgs}/{id}/{Members}/{member}/sso";

    /// <summary>
    /// This is the only route under a v2 prefix, and it takes a login id rather than an
    /// organisation id.
    /// </summary>
    public static string LoginPasswordOf(Guid login)              // PUT    /v2/logins/{id}/password
        => $"v2/{Logins}/{login}/password";

    public static string PlansOf(Guid organisation)                       // GET    /orgs/{id}/plans
        => $"{Orgs}/{organisation}/plans";

    public static string CustomerSubscriptionsOf(                 // POST   /orgs/{id}/customers/{c}/subscriptions
        Guid organisation,
        Guid customer)
        => $"{Orgs}/{organisation}/{Customers}/{customer}/{Subscriptions}";

    /// <summary>
    /// The Guid goes after orgs and the integer subscription id goes last, so subscription 7 gives
    /// orgs/{guid}/subscriptions/7.
    /// </summary>
    public static string SubscriptionOf(Guid customer, int subscription)
        => $"{Orgs}/{customer}/{Subscriptions}/{subscription}";   // PUT    /orgs/{id}/subscriptions/{s}

    /// <summary>
    /// Built on SubscriptionOf, so the two paths always share the same prefix.
    /// </summary>
    public static string BandwidthOf(Guid customer, int subscription)
        => SubscriptionOf(customer, subscription)                 // GET    /orgs/{id}/subscriptions/{s}/bandwidth
            + "/bandwidth";

    public static string WebsitesOf(Guid id)                      // GET    /orgs/{id}/websites
        => $"{Orgs}/{id}/websites";

    /// <summary>
    /// Appends a query string to <paramref name="route" />, percent-encoding each value.
    /// </summary>
    public static string WithQuery(
        string route,
        params (string Name, string Value)[] arguments)
    {
        // Starts from the route unchanged, so with no arguments the result is the route itself.
        // The route must not already carry a query, because the first pair always opens with '?'.
        var query = new StringBuilder(route);
        char separator = '?';
        foreach ((string name, string value) in arguments)
        {
            // Names are appended as given and only values are escaped, so a value of a b&c becomes
            // a%20b%26c.
            query.Append(separator).Append(name).Append('=')
                .Append(Uri.EscapeDataString(value));
            separator = '&';
        }

        return query.ToString();
    }
}
