using System.Globalization;
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Http;
using Hostpanel.Sdk.Plugins.Provisioning;
using Renrelia.Hostpanel.Plugins.Enhance.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.Enhance.Domain;
using Renrelia.Hostpanel.Plugins.Enhance.Domain.Enums;
using Renrelia.Hostpanel.Plugins.Enhance.Domain.Exceptions;
using Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Configuration;
using Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Dtos;
using Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Enums;
using Microsoft.Extensions.Logging;

namespace Renrelia.Hostpanel.Plugins.Enhance.Infrastructure;

/// <summary>Talks to one Enhance control panel over its REST API.</summary>
/// <remarks>
/// One instance serves one server's saved connection, because the panel it talks to is data
/// rather than a constructor argument. It owns nothing between calls.
/// </remarks>
internal sealed class EnhanceApiClient : IEnhanceApi
{
    /// <summary>How long a call may wait for the head of an answer.</summary>
    public static readonly TimeSpan HeadersTimeout = TimeSpan.FromSeconds(60);

    /// <summary>How long a call may wait for the body of an answer whose head has arrived.</summary>
    public static readonly TimeSpan BodyTimeout = TimeSpan.FromSeconds(60);

    /// <summary>The largest answer a call will read; four megabytes.</summary>
    public const int MaxResponseBytes = 4 * 1024 * 1024;

    /// <summary>How many items one listing is asked for at a time; the panel's ceiling.</summary>
    public const int PageSize = 100;

    /// <summary>How many pages a listing may run to, so a panel that never stops cannot hold a call.</summary>
    public const int MaxPages = 100;

    private const string JsonMediaType = "application/json";

    private readonly IPanelTransport _transport;
    private readonly PanelServerConnection _server;
    private readonly EnhanceEndpoint _endpoint;
    private readonly PluginHttp _http;
    private readonly ILogger _logger;

    /// <summary>Talks to the panel that speaks for <paramref name="server" />.</summary>
    public EnhanceApiClient(
        IPanelTransport transport,
        PanelServerConnection server,
        EnhanceEndpoint endpoint,
        TimeProvider timeProvider,
        ILogger logger)
    {
        _transport = transport;
        _server = server;
        _endpoint = endpoint;
        // The time provider drives the head and body timeouts.
        _http = new PluginHttp(timeProvider);
        _logger = logger;
    }

    /// <summary>The address the customer is sent to, on the control panel rather than the admin.</summary>
    public string ControlPanelUrl => _endpoint.ClientAddress.ToString();

    /// <summary>
    /// Reads the panel's version, which doubles as the connection check in settings.
    /// </summary>
    /// <param name="ct">The token that cancels the request.</param>
    public async Task<EnhanceReply<string>> GetVersionAsync(CancellationToken ct)
    {
        var call = new EnhanceCall(EnhanceOperation.VersionRead, HttpMethod.Get, EnhanceRoutes.Version, Body: null,
            NotFound: EnhanceNotFoundMeaning.Resource);
        var reply = await SendAsync(call, ct);

        // The version arrives as a bare JSON string.
        return reply.TryGetValue(out var body)
            ? EnhanceReply<string>.Success(Read<string>(call, body), reply.Status)
            : EnhanceReply<string>.Failure(reply.Status);
    }

    /// <summary>
    /// Counts the customers in the organisation, through a listing asked for one item at a time.
    /// </summary>
    /// <param name="ct">The token that cancels the request.</param>
    public async Task<EnhanceReply<int>> CountCustomersAsync(CancellationToken ct)
    {
        // A limit of one is enough, since the count comes from the page's total and not from the
        // items returned.
        var route = EnhanceRoutes.WithQuery(EnhanceRoutes.CustomersOf(_endpoint.OrganisationId),
            (EnhanceQueryKeys.Limit, Number(1)));
        // Scoped to the configured organisation, so a 404 raises a settings failure instead of
        // returning.
        var call = new EnhanceCall(EnhanceOperation.CustomersCount, HttpMethod.Get, route, Body: null,
            NotFound: EnhanceNotFoundMeaning.Organisation);
        var reply = await SendAsync(call, ct);

        // The total is the panel's own count of the listing, not the length of this page.
        return reply.TryGetValue(out var body)
            ? EnhanceReply<int>.Success(Read<EnhancePageWire<EnhanceOrgWire>>(call, body).Total, reply.Status)
            : EnhanceReply<int>.Failure(reply.Status);
    }

    /// <summary>Lists every customer in the organisation.</summary>
    /// <param name="ct">The token that cancels the request.</param>
    public Task<EnhanceReply<IReadOnlyList<EnhanceCustomer>>> ListCustomersAsync(CancellationToken ct) =>
        ReadAllAsync<EnhanceOrgWire, EnhanceCustomer>(EnhanceOperation.CustomersList,
            EnhanceRoutes.CustomersOf(_endpoint.OrganisationId), search: null,
            notFound: EnhanceNotFoundMeaning.Organisation,
            map: EnhanceWireMapper.ToCustomer, ct);

    /// <summary>
    /// Finds the one customer with exactly <paramref name="name" />. The panel searches more
    /// loosely than an account is asked to, so a candidate is kept only when its name is the
    /// requested one and not a longer use of it.
    /// </summary>
    /// <param name="name">The exact organisation name, the account's username.</param>
    /// <param name="ct">The token that cancels the request.</param>
    public async Task<EnhanceReply<EnhanceCustomer>> FindCustomerAsync(string name, CancellationToken ct)
    {
        var candidates = await ReadAllAsync<EnhanceOrgWire, EnhanceCustomer>(EnhanceOperation.CustomerFind,
            EnhanceRoutes.CustomersOf(_endpoint.OrganisationId), search: name,
            notFound: EnhanceNotFoundMeaning.Organisation,
            map: EnhanceWireMapper.ToCustomer, ct);
        // A failed listing passes its own status on, so the caller can tell a refusal from an
        // absent customer.
        if (!candidates.TryGetValue(out var found))
        {
            return EnhanceReply<EnhanceCustomer>.Failure(candidates.Status);
        }

        // The comparison is ordinal and case-sensitive. The panel's search may return near names,
        // and only an exact match counts. The first exact match wins.
        var customer = found.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.Ordinal));
        // An empty match becomes NotFound even though the panel answered with a success status.
        return customer is null
            ? EnhanceReply<EnhanceCustomer>.Failure(HttpStatusCode.NotFound)
            : EnhanceReply<EnhanceCustomer>.Success(customer, candidates.Status);
    }

    /// <summary>Reads one customer by its organisation identifier.</summary>
    /// <param name="customerId">The identifier of the panel organisation.</param>
    /// <param name="ct">The token that cancels the request.</param>
    public async Task<EnhanceReply<EnhanceCustomer>> GetCustomerAsync(Guid customerId, CancellationToken ct)
    {
        var call = new EnhanceCall(EnhanceOperation.CustomerRead, HttpMethod.Get, EnhanceRoutes.Org(customerId), Body: null,
            NotFound: EnhanceNotFoundMeaning.Resource);
        var reply = await SendAsync(call, ct);
        if (!reply.TryGetValue(out var body))
        {
            return EnhanceReply<EnhanceCustomer>.Failure(reply.Status);
        }

        var customer = EnhanceWireMapper.ToCustomer(Read<EnhanceOrgWire>(call, body));

        // The mapper returns nothing for an organisation it does not use. That is reported as
        // NotFound, the same as a missing one.
        return customer is null
            ? EnhanceReply<EnhanceCustomer>.Failure(HttpStatusCode.NotFound)
            : EnhanceReply<EnhanceCustomer>.Success(customer, reply.Status);
    }

    /// <summary>Creates the customer from its organisation name.</summary>
    /// <param name="name">The organisation name to create under.</param>
    /// <param name="ct">The token that cancels the request.</param>
    public Task<EnhanceReply<Guid>> CreateCustomerAsync(string name, CancellationToken ct) =>
        CreateGuidAsync(new EnhanceCall(EnhanceOperation.CustomerCreate, HttpMethod.Post,
            EnhanceRoutes.CustomersOf(_endpoint.OrganisationId), new EnhanceNewCustomerWire(name),
            NotFound: EnhanceNotFoundMeaning.Organisation), ct);

    /// <summary>Suspends or releases one customer, without deleting it.</summary>
    /// <param name="customerId">The identifier of the panel organisation.</param>
    /// <param name="suspended">True to suspend; false to release.</param>
    /// <param name="ct">The token that cancels the request.</param>
    public async Task<HttpStatusCode> SetSuspendedAsync(Guid customerId, bool suspended,
        CancellationToken ct)
    {
        var call = new EnhanceCall(EnhanceOperation.CustomerSuspend, HttpMethod.Patch,
            EnhanceRoutes.Org(customerId), new EnhanceOrgUpdateWire(suspended),
            NotFound: EnhanceNotFoundMeaning.Resource);
        // Both a success and a documented refusal come back as the status. Anything else has
        // already been raised.
        var reply = await SendAsync(call, ct);

        return reply.Status;
    }

    /// <summary>Deletes one customer together with everything of theirs, by force.</summary>
    /// <param name="customerId">The identifier of the panel organisation.</param>
    /// <param name="ct">The token that cancels the request.</param>
    public async Task<HttpStatusCode> DeleteCustomerAsync(Guid customerId, CancellationToken ct)
    {
        // Forcing the delete removes the organisation together with everything under it.
        var route = EnhanceRoutes.WithQuery(EnhanceRoutes.Org(customerId), (EnhanceQueryKeys.Force, EnhanceQueryKeys.True));
        var call = new EnhanceCall(EnhanceOperation.CustomerDelete, HttpMethod.Delete, route, Body: null,
            NotFound: EnhanceNotFoundMeaning.Resource);
        var reply = await SendAsync(call, ct);

        return reply.Status;
    }

    /// <summary>Creates a login inside a customer.</summary>
    /// <param name="customerId">The identifier of the panel organisation to create it in.</param>
    /// <param name="login">The login to create.</param>
    /// <param name="ct">The token that cancels the request.</param>
    public Task<EnhanceReply<Guid>> CreateLoginAsync(Guid customerId, EnhanceNewLogin login,
        CancellationToken ct) =>
        CreateGuidAsync(new EnhanceCall(EnhanceOperation.LoginCreate, HttpMethod.Post,
            EnhanceRoutes.WithQuery(EnhanceRoutes.Logins, (EnhanceQueryKeys.OrgId, customerId.ToString())),
            new EnhanceNewLoginWire(login.Email, login.DisplayName, login.Password),
            NotFound: EnhanceNotFoundMeaning.Resource), ct);

    /// <summary>
    /// Finds the login in the customer with exactly <paramref name="email" />, taking the first
    /// that is.
    /// </summary>
    /// <param name="customerId">The identifier of the panel organisation to look in.</param>
    /// <param name="email">The contact address to match, ignoring case.</param>
    /// <param name="ct">The token that cancels the request.</param>
    public async Task<EnhanceReply<Guid>> FindLoginAsync(Guid customerId, string email, CancellationToken ct)
    {
        // Every login is fetched and filtered here, because the listing is not given a search.
        var logins = await ListLoginsAsync(customerId, ct);
        if (!logins.TryGetValue(out var found))
        {
            return EnhanceReply<Guid>.Failure(logins.Status);
        }

        // The comparison ignores case, and the first match wins if the panel holds several.
        var login = found.FirstOrDefault(l =>
            string.Equals(l.Email, email, StringComparison.OrdinalIgnoreCase));

        return login is null
            ? EnhanceReply<Guid>.Failure(HttpStatusCode.NotFound)
            : EnhanceReply<Guid>.Success(login.Id, logins.Status);
    }

    /// <summary>Lists the logins inside a customer, where one is found by its contact address.</summary>
    /// <param name="customerId">The identifier of the panel organisation to look in.</param>
    /// <param name="ct">The token that cancels the request.</param>
    public Task<EnhanceReply<IReadOnlyList<EnhanceLogin>>> ListLoginsAsync(Guid customerId,
        CancellationToken ct) =>
        ReadAllAsync<EnhanceLoginWire, EnhanceLogin>(EnhanceOperation.LoginFind,
            EnhanceRoutes.LoginsOf(customerId), search: null,
            notFound: EnhanceNotFoundMeaning.Resource, map: EnhanceWireMapper.ToLogin, ct);

    /// <summary>Lists the members of an organisation.</summary>
    /// <param name="customerId">The identifier of the panel organisation.</param>
    /// <param name="ct">The token that cancels the request.</param>
    public Task<EnhanceReply<IReadOnlyList<EnhanceMember>>> ListMembersAsync(Guid customerId,
        CancellationToken ct) =>
        ReadAllAsync<EnhanceMemberWire, EnhanceMember>(EnhanceOperation.MembersList,
            EnhanceRoutes.MembersOf(customerId), search: null,
            notFound: EnhanceNotFoundMeaning.Resource, map: EnhanceWireMapper.ToMember, ct);

    /// <summary>Creates a member for a login, with the super-admin role in the organisation.</summary>
    /// <param name="customerId">The identifier of the panel organisation to join.</param>
    /// <param name="loginId">The login that becomes the member.</param>
    /// <param name="ct">The token that cancels the request.</param>
    public Task<EnhanceReply<Guid>> CreateMemberAsync(Guid customerId, Guid loginId, CancellationToken ct) =>
        CreateGuidAsync(new EnhanceCall(EnhanceOperation.MemberCreate, HttpMethod.Post,
            EnhanceRoutes.MembersOf(customerId), new EnhanceNewMemberWire(loginId, [EnhanceWireNames.RoleSuperAdmin]),
            NotFound: EnhanceNotFoundMeaning.Resource), ct);

    /// <summary>Puts the organisation in the hands of one of its members.</summary>
    /// <param name="customerId">The identifier of the panel organisation.</param>
    /// <param name="memberId">The member that runs it.</param>
    /// <param name="ct">The token that cancels the request.</param>
    public async Task<HttpStatusCode> SetOwnerAsync(Guid customerId, Guid memberId, CancellationToken ct)
    {
        var call = new EnhanceCall(EnhanceOperation.OwnerSet, HttpMethod.Put,
            EnhanceRoutes.OwnerOf(customerId), new EnhanceOwnerWire(memberId),
            NotFound: EnhanceNotFoundMeaning.Resource);
        var reply = await SendAsync(call, ct);

        return reply.Status;
    }

    /// <summary>Gives a login a new password.</summary>
    /// <param name="loginId">The login to set the password on.</param>
    /// <param name="password">The new password.</param>
    /// <param name="ct">The token that cancels the request.</param>
    public async Task<HttpStatusCode> SetLoginPasswordAsync(Guid loginId, string password, CancellationToken ct)
    {
        var call = new EnhanceCall(EnhanceOperation.LoginPasswordSet, HttpMethod.Put,
            EnhanceRoutes.LoginPasswordOf(loginId), new EnhanceNewPasswordWire(password),
            NotFound: EnhanceNotFoundMeaning.Resource);
        var reply = await SendAsync(call, ct);

        return reply.Status;
    }

    /// <summary>
    /// Asks the panel for a short address the customer follows onto the control panel as the
    /// member of their organisation.
    /// </summary>
    /// <remarks>
    /// The address is the panel's own answer. It is handed on only when it is an https address
    /// without user information on the panel's own host and port, and it is not followed.
    /// </remarks>
    /// <param name="customerId">The identifier of the panel organisation the member gets into.</param>
    /// <param name="memberId">The member whose place in the control panel the address leads to.</param>
    /// <param name="ct">The token that cancels the request.</param>
    public async Task<EnhanceReply<string>> CreateLoginLinkAsync(Guid customerId, Guid memberId,
        CancellationToken ct)
    {
        const EnhanceOperation operation = EnhanceOperation.LoginLinkCreate;

        var call = new EnhanceCall(operation, HttpMethod.Get,
            EnhanceRoutes.LoginLinkOf(customerId, memberId), Body: null,
            NotFound: EnhanceNotFoundMeaning.Resource);
        var reply = await SendAsync(call, ct);
        if (!reply.TryGetValue(out var body))
        {
            return EnhanceReply<string>.Failure(reply.Status);
        }

        // The body must be a JSON string. Any other shape fails as malformed before the address is
        // checked.
        var address = Read<string>(call, body);

        // Every condition must hold before the link is handed on. It must be absolute and https,
        // carry no user information, and match the panel's host (ignoring case) and port. An https
        // link that names no port reports 443, so it matches only a panel address whose port is
        // also 443.
        if (!(Uri.TryCreate(address, UriKind.Absolute, out var uri) &&
              uri.Scheme == Uri.UriSchemeHttps &&
              string.IsNullOrEmpty(uri.UserInfo) &&
              string.Equals(uri.Host, _endpoint.PanelAddress.Host, StringComparison.OrdinalIgnoreCase) &&
              uri.Port == _endpoint.PanelAddress.Port))
        {
            _logger.LogWarning(
                "Enhance {Operation} answered a link that is not an https address on the panel; it is not handed on.",
                operation);

            // The reply carries the panel's success status even though it is a failure. Callers
            // must test the outcome, not the status.
            return EnhanceReply<string>.Failure(reply.Status);
        }

        return EnhanceReply<string>.Success(address, reply.Status);
    }

    /// <summary>Reads the packages the panel offers to a customer.</summary>
    /// <param name="ct">The token that cancels the request.</param>
    public Task<EnhanceReply<IReadOnlyList<EnhancePlan>>> ListPlansAsync(CancellationToken ct) =>
        ReadAllAsync<EnhancePlanWire, EnhancePlan>(EnhanceOperation.PlansList,
            EnhanceRoutes.PlansOf(_endpoint.OrganisationId), search: null,
            notFound: EnhanceNotFoundMeaning.Organisation,
            map: EnhanceWireMapper.ToPlan, ct);

    /// <summary>Lists one customer's subscriptions.</summary>
    /// <param name="customerId">The identifier of the panel organisation.</param>
    /// <param name="ct">The token that cancels the request.</param>
    public Task<EnhanceReply<IReadOnlyList<EnhanceSubscription>>> ListSubscriptionsAsync(Guid customerId,
        CancellationToken ct) =>
        ReadAllAsync<EnhanceSubscriptionWire, EnhanceSubscription>(EnhanceOperation.SubscriptionsList,
            EnhanceRoutes.CustomerSubscriptionsOf(_endpoint.OrganisationId, customerId), search: null,
            notFound: EnhanceNotFoundMeaning.Resource,
            map: EnhanceWireMapper.ToSubscription, ct);

    /// <summary>Subscribes a customer to a package.</summary>
    /// <param name="customerId">The identifier of the panel organisation.</param>
    /// <param name="planId">The package to subscribe to.</param>
    /// <param name="ct">The token that cancels the request.</param>
    public async Task<EnhanceReply<int>> CreateSubscriptionAsync(Guid customerId, int planId, CancellationToken ct)
    {
        var call = new EnhanceCall(EnhanceOperation.SubscriptionCreate, HttpMethod.Post,
            EnhanceRoutes.CustomerSubscriptionsOf(_endpoint.OrganisationId, customerId),
            new EnhanceNewSubscriptionWire(planId), NotFound: EnhanceNotFoundMeaning.Resource);
        var reply = await SendAsync(call, ct);

        // Subscriptions are numbered with integers, unlike the other creates, which return GUIDs.
        return reply.TryGetValue(out var body)
            ? EnhanceReply<int>.Success(
                Read<EnhanceCreatedIdWire>(call, body).Id,
                reply.Status)
            : EnhanceReply<int>.Failure(reply.Status);
    }

    /// <summary>Moves a subscription onto another package.</summary>
    /// <param name="customerId">The identifier of the panel organisation.</param>
    /// <param name="subscriptionId">The subscription to move.</param>
    /// <param name="planId">The package to move it to.</param>
    /// <param name="ct">The token that cancels the request.</param>
    public async Task<HttpStatusCode> ChangePlanAsync(Guid customerId, int subscriptionId, int planId,
        CancellationToken ct)
    {
        var call = new EnhanceCall(EnhanceOperation.SubscriptionChange, HttpMethod.Patch,
            EnhanceRoutes.SubscriptionOf(customerId, subscriptionId), new EnhanceSubscriptionUpdateWire(planId),
            NotFound: EnhanceNotFoundMeaning.Resource);
        var reply = await SendAsync(call, ct);

        return reply.Status;
    }

    /// <summary>Reads one subscription's bandwidth usage.</summary>
    /// <param name="customerId">The identifier of the panel organisation.</param>
    /// <param name="subscriptionId">The subscription whose usage is read.</param>
    /// <param name="ct">The token that cancels the request.</param>
    public async Task<EnhanceReply<long>> GetBandwidthAsync(Guid customerId, int subscriptionId, CancellationToken ct)
    {
        var call = new EnhanceCall(EnhanceOperation.BandwidthRead, HttpMethod.Get,
            EnhanceRoutes.BandwidthOf(customerId, subscriptionId), Body: null,
            NotFound: EnhanceNotFoundMeaning.Resource);
        var reply = await SendAsync(call, ct);

        // The usage arrives as a bare JSON number.
        return reply.TryGetValue(out var body)
            ? EnhanceReply<long>.Success(Read<long>(call, body), reply.Status)
            : EnhanceReply<long>.Failure(reply.Status);
    }

    /// <summary>Lists the websites a customer has on the panel.</summary>
    /// <param name="customerId">The identifier of the panel organisation.</param>
    /// <param name="ct">The token that cancels the request.</param>
    public Task<EnhanceReply<IReadOnlyList<EnhanceWebsite>>> ListWebsitesAsync(Guid customerId,
        CancellationToken ct) =>
        ReadAllAsync<EnhanceWebsiteWire, EnhanceWebsite>(EnhanceOperation.WebsitesList,
            EnhanceRoutes.WebsitesOf(customerId), search: null,
            notFound: EnhanceNotFoundMeaning.Resource, map: EnhanceWireMapper.ToWebsite, ct);

    /// <summary>Creates a website on a domain and hands it to one of the customer's subscriptions.</summary>
    /// <param name="customerId">The identifier of the panel organisation.</param>
    /// <param name="domain">The customer's domain.</param>
    /// <param name="subscriptionId">The subscription that pays for it.</param>
    /// <param name="ct">The token that cancels the request.</param>
    public Task<EnhanceReply<Guid>> CreateWebsiteAsync(Guid customerId, string domain, int subscriptionId,
        CancellationToken ct) =>
        CreateGuidAsync(new EnhanceCall(EnhanceOperation.WebsiteCreate, HttpMethod.Post,
            EnhanceRoutes.WebsitesOf(customerId), new EnhanceNewWebsiteWire(domain, subscriptionId),
            NotFound: EnhanceNotFoundMeaning.Resource), ct);

    /// <summary>Writes an integer the way a route or a query expects it.</summary>
    private static string Number(int value) => value.ToString(CultureInfo.InvariantCulture);

    /// <summary>Reads the body of an answer that is expected to be JSON.</summary>
    /// <typeparam name="T">The wire shape the body is read as.</typeparam>
    /// <param name="call">The call that returned it.</param>
    /// <param name="body">The answer as text.</param>
    private static T Read<T>(EnhanceCall call, string body)
    {
        T? parsed;
        try
        {
            parsed = JsonSerializer.Deserialize<T>(body, EnhanceJson.Options);
        }
        catch (JsonException)
        {
            // Only JSON errors become a malformed-answer failure. The original exception is not
            // kept on the failure.
            throw Failure(call.Operation, EnhanceFailureKind.MalformedAnswer, "the answer is not the expected JSON");
        }

        // A body that is the JSON literal null deserialises to null for reference types. That case
        // is reported as malformed like any other bad answer.
        return parsed ?? throw Failure(call.Operation, EnhanceFailureKind.MalformedAnswer, "the answer is empty");
    }

    /// <summary>Makes the one type of failure this integration raises as such.</summary>
    /// <param name="operation">The call that was asked.</param>
    /// <param name="kind">What the panel failed by.</param>
    /// <param name="problem">A plain-language account of the failure.</param>
    /// <param name="status">The status the panel answered with, where it answered.</param>
    private static EnhanceProtocolException Failure(
        EnhanceOperation operation,
        EnhanceFailureKind kind,
        string problem,
        HttpStatusCode? status = null)
    {
        // The status is absent when the failure came before or without an HTTP answer.
        var where = status is null ? "no HTTP status" : $"HTTP {(int)status}";

        return new EnhanceProtocolException(kind, $"{operation} failed: {problem} ({where}).");
    }

    /// <summary>Runs a create and reads the GUID it returns.</summary>
    /// <param name="call">The create that is asked.</param>
    /// <param name="ct">The token that cancels the request.</param>
    private async Task<EnhanceReply<Guid>> CreateGuidAsync(EnhanceCall call, CancellationToken ct)
    {
        var reply = await SendAsync(call, ct);

        // Every GUID-returning create shares this shape, with the new identifier read from the
        // body's id.
        return reply.TryGetValue(out var body)
            ? EnhanceReply<Guid>.Success(Read<EnhanceCreatedGuidWire>(call, body).Id, reply.Status)
            : EnhanceReply<Guid>.Failure(reply.Status);
    }

    /// <summary>
    /// Lists every page of a listing, and says why it could not, so a caller that reads nothing does
    /// not mistake a failed answer for an empty one.
    /// </summary>
    /// <typeparam name="TWire">The shape an item arrives as.</typeparam>
    /// <typeparam name="TItem">The shape an item is handed on as.</typeparam>
    /// <param name="operation">The call that is asked; every page of the listing is its own.</param>
    /// <param name="route">The listing without its paging, which this method adds.</param>
    /// <param name="search">A search to make the panel perform, where there is one.</param>
    /// <param name="notFound">What the panel's 404 means on this call.</param>
    /// <param name="map">The reader for one item; an item that is not used maps to nothing.</param>
    /// <param name="ct">The token that cancels the request.</param>
    private async Task<EnhanceReply<IReadOnlyList<TItem>>> ReadAllAsync<TWire, TItem>(
        EnhanceOperation operation,
        string route,
        string? search,
        EnhanceNotFoundMeaning notFound,
        Func<TWire, TItem?> map,
        CancellationToken ct)
        where TItem : class
    {
        var items = new List<TItem>();
        // Counts items as they arrived on the wire, not as they were kept. A mapped count could
        // stay below the total forever once items are dropped.
        var seen = 0;

        // The cap bounds a listing at 100 pages of 100, which is 10,000 items. Past that the call
        // fails rather than returning a partial list.
        for (var page = 0; page < MaxPages; page++)
        {
            // The offset moves by whole pages. Page 0 asks for offset 0, page 2 for offset 200,
            // and the last allowed page, 99, for offset 9,900.
            var query = new List<(string Name, string Value)>
            {
                (EnhanceQueryKeys.Offset, Number(page * PageSize)),
                (EnhanceQueryKeys.Limit, Number(PageSize)),
            };
            // The search goes along with every page, so the paging runs over the panel's filtered
            // listing.
            if (search is not null)
            {
                query.Add((EnhanceQueryKeys.Search, search));
            }

            // The query pairs are spread into the array the route builder takes.
            var scoped = EnhanceRoutes.WithQuery(route, [.. query]);
            var call = new EnhanceCall(operation, HttpMethod.Get, scoped, Body: null, NotFound: notFound);
            var reply = await SendAsync(call, ct);

            if (!reply.TryGetValue(out var body))
            {
                return EnhanceReply<IReadOnlyList<TItem>>.Failure(reply.Status);
            }

            var list = Read<EnhancePageWire<TWire>>(call, body);
            foreach (var wire in list.Items)
            {
                if (map(wire) is { } item)
                {
                    items.Add(item);
                }
            }

            // Every item the page carried is counted here, including those the mapper dropped, so
            // the comparison with the panel's total stays true however many items are skipped.
            seen += list.Items.Count;

            // The last page answers with fewer items than it was asked for, or none at all.
            if (list.Items.Count < PageSize || seen >= list.Total)
            {
                return EnhanceReply<IReadOnlyList<TItem>>.Success(items, reply.Status);
            }
        }

        // This is reached only when all 100 pages came back full and the reported total was still
        // not met.
        throw Failure(operation, EnhanceFailureKind.MalformedAnswer,
            $"the listing is longer than {MaxPages} pages");
    }

    /// <summary>
    /// Sends the call and returns the body of the answer, or its status where it is refused with one
    /// this call documents.
    /// </summary>
    /// <param name="call">What is asked.</param>
    /// <param name="ct">The token that cancels the request.</param>
    private async Task<EnhanceReply<string>> SendAsync(EnhanceCall call, CancellationToken ct)
    {
        // The request and the client live for this call only and are disposed when it ends.
        using var request = BuildRequest(call);
        // The client is built for this server's saved connection on every call.
        using var client = _transport.CreateClient(_server);

        try
        {
            using var response = await _http.SendAsync(client, request, HeadersTimeout, ct);
            // The host is checked before the status or body is used, so nothing from an answer
            // that did not come from the panel's address is taken as the panel's.
            PluginHttp.EnsureFinalHost(response, _endpoint.PanelAddress);

            var status = response.StatusCode;

            // The body is read only for a success. A refusal is judged by its status alone and its
            // body is left unread.
            return EnhanceStatuses.Succeeded(status)
                ? EnhanceReply<string>.Success(await ReadBodyAsync(response, ct), status)
                : Refusal(call, status);
        }
        catch (PluginHttpException fault)
        {
            throw FailureOf(call.Operation, fault);
        }
    }

    /// <summary>Makes the request the call describes.</summary>
    /// <param name="call">What is asked.</param>
    private HttpRequestMessage BuildRequest(EnhanceCall call)
    {
        // The route is resolved against the API root as a relative address. A root ending in
        // "/api/" gives "/api/version", while one ending in "/api" replaces that segment and gives
        // "/version".
        var request = new HttpRequestMessage(call.Method, new Uri(_endpoint.ApiRoot, call.Route));
        // The authorisation header is built afresh for each request from the endpoint.
        request.Headers.Authorization = _endpoint.Authorization();
        request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(JsonMediaType));

        if (call.Body is not null)
        {
            // The body is written by its runtime type, so the properties of the wire record itself
            // are sent.
            var content = JsonSerializer.Serialize(call.Body, call.Body.GetType(), EnhanceJson.Options);
            request.Content = new StringContent(content, Encoding.UTF8, JsonMediaType);
        }

        return request;
    }

    /// <summary>
    /// Reads an answer's body as UTF-8 text, up to the size and time a call allows.
    /// </summary>
    /// <param name="response">The headers of an answer already checked as final.</param>
    /// <param name="ct">The token that cancels the request.</param>
    private async Task<string> ReadBodyAsync(HttpResponseMessage response, CancellationToken ct)
    {
        // The size and time limits apply only to the body. The head had its own limit when it was
        // sent.
        var bytes = await _http.ReadBoundedAsync(response, MaxResponseBytes, BodyTimeout, ct);

        // With no encoding argument overriding it, the reader detects a byte order mark, so a
        // leading UTF-8 mark is dropped rather than passed to the JSON reader.
        using var reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8);
        return await reader.ReadToEndAsync(ct);
    }

    /// <summary>Maps what went wrong on the wire into the one reason this integration reports.</summary>
    /// <param name="operation">The call that was asked.</param>
    /// <param name="fault">What the plugin's client found.</param>
    private EnhanceProtocolException FailureOf(EnhanceOperation operation, PluginHttpException fault)
    {
        // Only the kind of fault is logged, not its message.
        _logger.LogWarning("Enhance {Operation} did not complete ({Fault}).", operation, fault.Fault);

        // Each transport fault maps to a kind of its own. A fault kind added later and not listed
        // here throws ArgumentOutOfRangeException.
        return fault.Fault switch
        {
            PluginHttpFault.TransportFailure =>
                Failure(operation, EnhanceFailureKind.TransportFailed, "the connection to the panel failed"),
            PluginHttpFault.TimedOut =>
                Failure(operation, EnhanceFailureKind.TimedOut, "the panel did not answer in time"),
            PluginHttpFault.TooLarge =>
                Failure(operation, EnhanceFailureKind.TooLarge, "the answer is too large"),
            PluginHttpFault.UnexpectedHost =>
                Failure(operation, EnhanceFailureKind.UnexpectedHost,
                    "the answer did not come from the panel's address"),
            _ => throw new ArgumentOutOfRangeException(nameof(fault), fault.Fault, "Unknown plugin HTTP fault."),
        };
    }

    /// <summary>
    /// Hands back the status of a refusal this call documents, and raises on any other.
    /// </summary>
    /// <param name="call">The call that was asked.</param>
    /// <param name="status">The status the panel answered with.</param>
    private EnhanceReply<string> Refusal(EnhanceCall call, HttpStatusCode status)
    {
        // A 401 is raised before the documented list is consulted. A rejected token therefore
        // never comes back as an ordinary refusal, even if that list holds it.
        if (status == HttpStatusCode.Unauthorized)
        {
            throw new EnhanceAccessRejectedException(
                $"{call.Operation} was refused with HTTP {(int)status}: the access token is not accepted.");
        }

        var documented = EnhanceDocumentedRefusals.Of(call.Operation);
        // Any status this operation does not list is raised. Only listed refusals come back as a
        // failed reply the caller can act on.
        if (!documented.Contains(status))
        {
            throw Failure(call.Operation, EnhanceFailureKind.UnexpectedStatus,
                "unexpected HTTP status", status);
        }

        // The organisation routes sit under the configured organisation. A documented 404 there
        // means the saved setting is wrong, so it is raised as a settings problem rather than
        // returned.
        if (status == HttpStatusCode.NotFound &&
            call.NotFound == EnhanceNotFoundMeaning.Organisation)
        {
            throw new EnhanceServerSettingException(EnhanceServerSetting.Organisation);
        }

        // A documented refusal is logged and handed back. Whether it is fatal is the caller's
        // decision.
        _logger.LogWarning("Enhance {Operation} was refused with HTTP {Status}.", call.Operation, (int)status);

        return EnhanceReply<string>.Failure(status);
    }
}
