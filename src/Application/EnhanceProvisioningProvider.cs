/*
 * Carries out provisioning for an Enhance panel, where each service maps to one customer. It
 * creates, suspends, terminates and reads customers, moves their subscription to another plan,
 * sets the owner's password, issues login links, and lists plans and customers. Most per-account
 * operations go through OnAccountAsync: it parses the service's provisioning reference into a
 * customer id, builds a client for the server with ApiFor, and fetches the customer. It runs the
 * operation's delegate only when that customer is found. A write that does not report success is
 * checked by reading the state back, so a retry whose effect already landed returns AlreadyDone.
 * The only shared state is the transport and clock injected at construction, and every call builds
 * its own client.
 */
using System.Net;
using Renrelia.Hostpanel.Plugins.Enhance.Application;
using Renrelia.Hostpanel.Plugins.Enhance.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.Enhance.Domain;
using Renrelia.Hostpanel.Plugins.Enhance.Domain.Enums;
using Renrelia.Hostpanel.Plugins.Enhance.Domain.Exceptions;
using Renrelia.Hostpanel.Plugins.Enhance.Infrastructure;
using Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Configuration;
using Hostpanel.Sdk.Base;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Provisioning;
using Hostpanel.Sdk.Plugins.Results;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Renrelia.Hostpanel.Plugins.Enhance.Application;

/// <summary>
/// The provisioning provider for the Enhance control panel.
/// </summary>
/// <remarks>
/// <para>
/// An Enhance service is one customer, and the service's provisioning reference holds that
/// customer's GUID.
/// </para>
/// <para>
/// There is no package on the server. ListPackages reads the plans the panel already offers, and a
/// package change moves the customer's subscription to another plan.
/// </para>
/// </remarks>
public sealed class EnhanceProvisioningProvider :
    ProvisioningProviderBase,
    IProvisioningPanelLoginPlugin,
    IProvisioningPanelPackagesPlugin,
    IProvisioningPanelAccountRulesPlugin
{
    /// <summary>
    /// The panel's stable identifier.
    /// </summary>
    public const string PluginId = "enhance";

    /// <summary>
    /// Handed to every EnhanceApiClient that ApiFor builds, so all calls on all servers share this
    /// one transport.
    /// </summary>
    private readonly IPanelTransport _transport;
    /// <summary>
    /// Passed to each client built by ApiFor and used by GetUsageAsync to stamp a usage reading
    /// with the current UTC time.
    /// </summary>
    private readonly TimeProvider _time;

    /// <summary>Creates the provider with the system clock.</summary>
    public EnhanceProvisioningProvider(
        IConfiguration configuration,
        ILogger<EnhanceProvisioningProvider> logger,
        IPanelTransport transport)
        : this(configuration, logger, transport, TimeProvider.System)
    {
    }

    /// <summary>
    /// Lets a caller supply a clock other than the system one; the public constructor forwards
    /// TimeProvider.System here.
    /// </summary>
    internal EnhanceProvisioningProvider(
        IConfiguration configuration,
        ILogger<EnhanceProvisioningProvider> logger,
        IPanelTransport transport,
        TimeProvider time)
        : base(PluginId, configuration, logger)
    {
        _transport = transport;
        _time = time;
    }

    /// <inheritdoc />
    public async Task<PanelCreateResult> CreateAccountAsync(
        PanelCreateAccountContext context,
        CancellationToken ct)
    {
        // The level is checked first, so an unserved level is refused without building a client or
        // making any request.
        if (!EnhanceAccountLevels.IsServed(context.Level))
        {
            Logger.LogWarning(
                "Create refused for service {ServiceId} on server {ServerId}: the account level {Level} is not served.",
                context.Service.ServiceId,
                context.Server.ServerId,
                context.Level);

            return PanelCreateResult.Refused(PanelRefusalReason.AccountLevelNotSupported);
        }

        // The login details are validated before anything is written to the panel: once the
        // customer exists, the only way back is Terminate, and a rejected name or password is
        // nothing to roll back.
        if (!EnhanceCreateInputs.TryBuildLogin(context, out var login, out var refusal))
        {
            // Only the refusal reason is logged, not the rejected name or password.
            Logger.LogWarning(
                "Create refused for service {ServiceId} on server {ServerId}: an input is not acceptable ({Reason}).",
                context.Service.ServiceId,
                context.Server.ServerId,
                refusal);

            return PanelCreateResult.Refused(refusal);
        }

        // EnhanceAccountCreation receives a client for this server plus the already validated
        // login, and its result is returned unchanged.
        return await new EnhanceAccountCreation(ApiFor(context.Server), Logger, context, login)
            .RunAsync(ct);
    }

    /// <inheritdoc />
    public Task<PanelAccountNamesCheck> CheckAccountNamesAsync(
        PanelAccountNamesContext context,
        CancellationToken ct) =>
        Task.FromResult(EnhanceAccountNames.Check(context));

    /// <inheritdoc />
    public Task<PanelActionResult> SuspendAccountAsync(
        PanelSuspendContext context,
        CancellationToken ct) =>
        SetSuspendedAsync(context.Server, context.Service, suspended: true, ct);

    /// <inheritdoc />
    public Task<PanelActionResult> UnsuspendAccountAsync(
        PanelAccountContext context,
        CancellationToken ct) =>
        SetSuspendedAsync(context.Server, context.Service, suspended: false, ct);

    /// <inheritdoc />
    /// <remarks>
    /// A delete that did not succeed is read back: the customer then being gone is reported as
    /// done, so retrying a termination cannot end in an error.
    /// </remarks>
    public Task<PanelActionResult> TerminateAccountAsync(
        PanelTerminateContext context,
        CancellationToken ct) =>
        OnAccountAsync(
            context.Server,
            context.Service,
            PanelActionResult.Refused,
            PanelActionResult.AlreadyDone(),
            async (api, customer) =>
            {
                // Terminate passes AlreadyDone as its absent result to OnAccountAsync. A reference
                // that does not parse, or a customer missing before the delete, is therefore
                // reported as terminated, where other operations report NotFound.
                var status = await api.DeleteCustomerAsync(customer.Id, ct);

                if (EnhanceStatuses.Succeeded(status))
                {
                    Logger.LogInformation(
                        "Enhance account of service {ServiceId} terminated.",
                        context.Service.ServiceId);

                    return PanelActionResult.Done();
                }

                // A 404 from the delete means the customer vanished between the lookup in
                // OnAccountAsync and this call.
                if (status == HttpStatusCode.NotFound)
                {
                    return PanelActionResult.AlreadyDone();
                }

                // No outcome is presumed from a failed delete: the customer is asked for, and gone
                // is reported as done, so a retry of a delete that went through comes back clean
                // rather than failed.
                var remaining = await api.GetCustomerAsync(customer.Id, ct);

                // Example: the delete answers 500 and the read-back answers 404, so AlreadyDone is
                // returned. If the read-back still returns the customer, or fails with any other
                // status, the refusal is derived from the delete's 500, not from the read's
                // status.
                return remaining.TryGetValue(out _) || remaining.Status != HttpStatusCode.NotFound
                    ? PanelActionResult.Refused(EnhanceRefusals.ForOther(status))
                    : PanelActionResult.AlreadyDone();
            },
            ct);

    /// <inheritdoc />
    public Task<PanelActionResult> ChangePackageAsync(
        PanelChangePackageContext context,
        CancellationToken ct)
    {
        // The package name is the Enhance plan name; plans are matched by name, not by id.
        var target = context.Package.Name;

        // The name is checked locally against PlanNameMaxLength before any request. A name that
        // fails is reported as PackageNotFound, since no plan can be looked up with it.
        if (!EnhanceText.IsSendable(target, EnhanceLimits.PlanNameMaxLength))
        {
            return Task.FromResult(
                PanelActionResult.Refused(PanelRefusalReason.PackageNotFound));
        }

        return OnAccountAsync(
            context.Server,
            context.Service,
            PanelActionResult.Refused,
            PanelActionResult.NotFound(),
            async (api, customer) =>
            {
                var subscriptions = await api.ListSubscriptionsAsync(customer.Id, ct);

                if (!subscriptions.TryGetValue(out var existing))
                {
                    return PanelActionResult.Refused(EnhanceRefusals.ForOther(subscriptions.Status));
                }

                // A customer without a subscription has nothing to move to another plan, so the
                // change is refused rather than creating a subscription.
                if (existing.Count == 0)
                {
                    return PanelActionResult.Refused(PanelRefusalReason.AccountLevelNotSupported);
                }

                // Only the first listed subscription is considered; any further subscriptions are
                // left on their plans.
                var current = existing[0];

                // The comparison is ordinal and case-sensitive. A current plan "Gold" and a target
                // "gold" differ, and the code goes on to look "gold" up.
                if (string.Equals(current.PlanName, target, StringComparison.Ordinal))
                {
                    return PanelActionResult.AlreadyDone();
                }

                // The name is resolved to a plan id through EnhancePlans; a failed lookup is
                // mapped with ForPlanChange, the same mapping used for a failed change.
                var plan = await EnhancePlans.FindAsync(api, target, ct);

                if (!plan.TryGetValue(out var resolved))
                {
                    return PanelActionResult.Refused(EnhanceRefusals.ForPlanChange(plan.Status));
                }

                // The move needs both ids: the subscription being changed and the plan it moves
                // to.
                var status = await api.ChangePlanAsync(customer.Id, current.Id, resolved.Id, ct);

                if (EnhanceStatuses.Succeeded(status))
                {
                    return PanelActionResult.Done();
                }

                // Reading the plan back confirms the change, so a retry that finds it already
                // applied is not reported as failed.
                var after = await api.ListSubscriptionsAsync(customer.Id, ct);

                // The subscriptions are listed again. AlreadyDone is returned only if the first
                // one now carries the target name; otherwise the refusal comes from the change's
                // status, not the re-read's.
                return after.TryGetValue(out var listedAfter) && listedAfter.Count > 0
                    && string.Equals(listedAfter[0].PlanName, target, StringComparison.Ordinal)
                        ? PanelActionResult.AlreadyDone()
                        : PanelActionResult.Refused(EnhanceRefusals.ForPlanChange(status));
            },
            ct);
    }

    /// <inheritdoc />
    public Task<PanelActionResult> ChangePasswordAsync(
        PanelChangePasswordContext context,
        CancellationToken ct)
    {
        // The new password is checked locally against PasswordMaxLength, so an unsendable value is
        // refused before the customer is even fetched.
        if (!EnhanceText.IsSendable(context.NewPassword, EnhanceLimits.PasswordMaxLength))
        {
            return Task.FromResult(
                PanelActionResult.Refused(PanelRefusalReason.InvalidPassword));
        }

        return OnAccountAsync(
            context.Server,
            context.Service,
            PanelActionResult.Refused,
            PanelActionResult.NotFound(),
            async (api, customer) =>
            {
                // The password belongs to the customer's owner login, which EnhanceOwnerLogin
                // resolves from the fetched customer.
                var login = await EnhanceOwnerLogin.FindAsync(api, customer, ct);

                if (!login.TryGetValue(out var owner))
                {
                    return PanelActionResult.Refused(EnhanceRefusals.ForOther(login.Status));
                }

                var status = await api.SetLoginPasswordAsync(owner.Id, context.NewPassword, ct);

                // A refused password is not retried: the panel answered, and the same answer would
                // come back for the same value.
                return EnhanceStatuses.Succeeded(status)
                    ? PanelActionResult.Done()
                    : PanelActionResult.Refused(EnhanceRefusals.ForPasswordChange(status));
            },
            ct);
    }

    /// <inheritdoc />
    public Task<PanelSsoResult> CreateSsoLinkAsync(
        PanelSsoContext context,
        CancellationToken ct) =>
        OnAccountAsync(
            context.Server,
            context.Service,
            PanelSsoResult.Refused,
            PanelSsoResult.NotFound(),
            async (api, customer) =>
            {
                // A customer without an owner login has nobody to log in as.
                if (customer.OwnerId is not { } owner)
                {
                    // Refused with AccountLevelNotSupported rather than NotFound, because the
                    // customer itself exists.
                    return PanelSsoResult.Refused(PanelRefusalReason.AccountLevelNotSupported);
                }

                // The link is issued for the owner login of this customer; on success the returned
                // URL is handed out as is.
                var link = await api.CreateLoginLinkAsync(customer.Id, owner, ct);

                return link.TryGetValue(out var url)
                    ? PanelSsoResult.Issued(url)
                    : PanelSsoResult.Refused(EnhanceRefusals.ForOther(link.Status));
            },
            ct);

    /// <inheritdoc />
    public Task<PanelUsageResult> GetUsageAsync(
        PanelAccountContext context,
        CancellationToken ct) =>
        OnAccountAsync(
            context.Server,
            context.Service,
            PanelUsageResult.Refused,
            PanelUsageResult.NotFound(),
            async (api, customer) =>
            {
                var subscriptions = await api.ListSubscriptionsAsync(customer.Id, ct);

                if (!subscriptions.TryGetValue(out var existing))
                {
                    return PanelUsageResult.Refused(EnhanceRefusals.ForOther(subscriptions.Status));
                }

                // A customer with no subscription still gets a usage reading, with both the
                // subscription and the bandwidth passed as null.
                var subscription = existing.Count > 0 ? existing[0] : null;
                long? bandwidth = null;

                if (subscription is not null)
                {
                    // Bandwidth is read for the first subscription only.
                    var bytes = await api.GetBandwidthAsync(customer.Id, subscription.Id, ct);

                    // A 404 for bandwidth leaves it null and still returns usage; any other
                    // failure refuses the whole reading.
                    if (bytes.TryGetValue(out var value))
                    {
                        bandwidth = value;
                    }
                    else if (bytes.Status != HttpStatusCode.NotFound)
                    {
                        return PanelUsageResult.Refused(EnhanceRefusals.ForOther(bytes.Status));
                    }
                }

                // The reading is stamped with the injected clock, so the time can be controlled
                // through the internal constructor.
                return PanelUsageResult.Read(
                    EnhanceAccountMapper.ToUsage(subscription, bandwidth, _time.GetUtcNow()));
            },
            ct);

    /// <inheritdoc />
    public Task<ValueResult<PanelLoginDetails, PanelRefusalReason>> GetLoginDetailsAsync(
        PanelAccountContext context,
        CancellationToken ct) =>
        OnAccountAsync(
            context.Server,
            context.Service,
            ValueResult<PanelLoginDetails, PanelRefusalReason>.Refused,
            ValueResult<PanelLoginDetails, PanelRefusalReason>.NotFound(),
            async (api, customer) =>
            {
                // Uses the same owner lookup as ChangePasswordAsync, and fails the same way when
                // no owner is found.
                var login = await EnhanceOwnerLogin.FindAsync(api, customer, ct);

                if (!login.TryGetValue(out var owner))
                {
                    return ValueResult<PanelLoginDetails, PanelRefusalReason>
                        .Refused(EnhanceRefusals.ForOther(login.Status));
                }

                // An owner with no email of its own has no login name to hand out.
                if (string.IsNullOrWhiteSpace(owner.Email))
                {
                    return ValueResult<PanelLoginDetails, PanelRefusalReason>
                        .Refused(PanelRefusalReason.AccountLevelNotSupported);
                }

                // The websites are read only after the owner check passes, so a customer without
                // an owner email costs no website request.
                var sites = await api.ListWebsitesAsync(customer.Id, ct);

                if (!sites.TryGetValue(out var websites))
                {
                    return ValueResult<PanelLoginDetails, PanelRefusalReason>
                        .Refused(EnhanceRefusals.ForOther(sites.Status));
                }

                // The password is always null here. The domain is the first website's, or null
                // when the customer has none. The address comes from the server settings, not from
                // the panel.
                return ValueResult<PanelLoginDetails, PanelRefusalReason>.Done(
                    new PanelLoginDetails(
                        owner.Email,
                        null,
                        websites.FirstOrDefault()?.Domain,
                        context.Server.IpAddress,
                        api.ControlPanelUrl));
            },
            ct);

    /// <inheritdoc />
    public async Task<ValueResult<IReadOnlyList<PanelPackageDetails>, PanelRefusalReason>> ListPackagesAsync(
        PanelListPackagesContext context,
        CancellationToken ct)
    {
        // Plans belong to the server rather than to a customer, so this does not go through
        // OnAccountAsync and needs no provisioning reference.
        var plans = await ApiFor(context.Server).ListPlansAsync(ct);

        return plans.TryGetValue(out var offered)
            ? ValueResult<IReadOnlyList<PanelPackageDetails>, PanelRefusalReason>.Done(
                EnhancePackageMapper.ToPackages(offered))
            : ValueResult<IReadOnlyList<PanelPackageDetails>, PanelRefusalReason>.Refused(
                EnhanceRefusals.ForOther(plans.Status));
    }

    /// <inheritdoc />
    /// <remarks>
    /// The server is asked for its customer count; a refused count or a rejected server setting is
    /// reported as the matching outcome, and the version is read where the server gives it.
    /// </remarks>
    public async Task<PanelConnectionTestResult> TestConnectionAsync(
        PanelTestConnectionContext context,
        CancellationToken ct)
    {
        try
        {
            // ApiFor sits inside the try, so any exception of the caught types raised while
            // building the client is mapped as well.
            var api = ApiFor(context.Server);
            var customers = await api.CountCustomersAsync(ct);

            if (!customers.TryGetValue(out var count))
            {
                Logger.LogWarning(
                    "Connection test of server {ServerId} was refused with HTTP {Status}.",
                    context.Server.ServerId,
                    (int)customers.Status);

                // OutcomeOfRefusedCount throws EnhanceProtocolException for statuses it does not
                // map. Because that happens inside the try, the catch below turns it into
                // Unreachable.
                return PanelConnectionTestResult.Failed(OutcomeOfRefusedCount(customers.Status));
            }

            // A version that cannot be read does not fail the test; Connected is reported with a
            // null version and the customer count.
            var version = await api.GetVersionAsync(ct);

            return PanelConnectionTestResult.Connected(
                version.TryGetValue(out var value) ? value : null,
                count);
        }
        catch (EnhanceServerSettingException exception)
        {
            // A server setting rejected by the client becomes a configuration outcome through
            // OutcomeOfSetting rather than a network failure.
            return PanelConnectionTestResult.Failed(OutcomeOfSetting(exception.Setting));
        }
        catch (EnhanceAccessRejectedException)
        {
            return PanelConnectionTestResult.Failed(PanelConnectionOutcome.CredentialsRejected);
        }
        catch (EnhanceProtocolException exception)
        {
            Logger.LogWarning(
                "Connection test of server {ServerId} failed ({Kind}).",
                context.Server.ServerId,
                exception.Kind);

            // Logged with the failure kind only, then reported as Unreachable whatever that kind
            // was.
            return PanelConnectionTestResult.Failed(PanelConnectionOutcome.Unreachable);
        }
    }

    /// <inheritdoc />
    /// <remarks>
    /// Customers are paged in the ordinal order of their references; the last reference of a page
    /// is the cursor of the next one.
    /// </remarks>
    public async Task<PanelAccountListResult> ListAccountsAsync(
        PanelListAccountsContext context,
        CancellationToken ct)
    {
        // Same level check as CreateAccountAsync, so an unserved level is refused before any
        // request.
        if (!EnhanceAccountLevels.IsServed(context.Level))
        {
            return PanelAccountListResult.Refused(
                PanelRefusalReason.AccountLevelNotSupported);
        }

        var api = ApiFor(context.Server);
        // The whole customer list is fetched on every call; the paging below is done in memory.
        var customers = await api.ListCustomersAsync(ct);

        if (!customers.TryGetValue(out var listed))
        {
            return PanelAccountListResult.Refused(EnhanceRefusals.ForOther(customers.Status));
        }

        // The references are compared and ordered as text, the same way the cursor is compared.
        var window = listed
            .Select(customer => (Customer: customer, Reference: EnhanceReference.Format(customer.Id)))
            .Where(entry => context.Cursor is null
                            || string.CompareOrdinal(entry.Reference, context.Cursor) > 0)
            .OrderBy(entry => entry.Reference, StringComparer.Ordinal)
            // One entry past the page size is read so the code can tell whether another page exists.
            .Take(EnhanceLimits.AccountsPerPage + 1)
            .ToList();

        // Example with a page size of 2, references a, b, c, d and no cursor. The window is a, b,
        // c, the page is a, b, and the next cursor is b. The following call filters to c, d; its
        // window holds 2, which is not more than 2, so the cursor is null.
        var page = window.Take(EnhanceLimits.AccountsPerPage).ToList();
        var accounts = new List<PanelAccount>(page.Count);

        foreach (var (customer, _) in page)
        {
            // Each customer on the page costs two more requests, one for websites and one for
            // subscriptions.
            var account = await ReadAccountAsync(api, customer, ct);

            if (account.TryGetValue(out var value))
            {
                // A customer that answers 404 here, for instance one deleted after the list was
                // read, is skipped. A page can then hold fewer accounts than the page size.
                accounts.Add(value);
            }
            else if (account.Status != HttpStatusCode.NotFound)
            {
                return PanelAccountListResult.Refused(EnhanceRefusals.ForOther(account.Status));
            }
        }

        // One customer has to be listed past the page for there to be another page, so a server
        // with exactly a page of customers is not handed an empty last page.
        var next = window.Count > EnhanceLimits.AccountsPerPage
            ? page[^1].Reference
            : null;

        // The cursor is the last reference on the page even when that customer was skipped, so the
        // next page still starts after it.
        return PanelAccountListResult.Page(accounts, next);
    }

    /// <summary>
    /// A new client is built per call from the server's settings, so nothing is cached between
    /// operations or servers.
    /// </summary>
    private IEnhanceApi ApiFor(PanelServerConnection server) =>
        new EnhanceApiClient(_transport, server, EnhanceEndpoint.Create(server), _time, Logger);

    /// <summary>
    /// Only 400 and 403 are mapped; any other refused count throws EnhanceProtocolException, which
    /// TestConnectionAsync catches.
    /// </summary>
    private static PanelConnectionOutcome OutcomeOfRefusedCount(HttpStatusCode status) =>
        status switch
        {
            HttpStatusCode.BadRequest => PanelConnectionOutcome.Unreachable,
            HttpStatusCode.Forbidden => PanelConnectionOutcome.CredentialsRejected,
            _ => throw new EnhanceProtocolException(
                EnhanceFailureKind.UnexpectedStatus,
                $"The count of customers was refused with HTTP {(int)status}."),
        };

    /// <summary>
    /// An unknown setting throws ArgumentOutOfRangeException, which TestConnectionAsync does not
    /// catch, so it reaches the caller.
    /// </summary>
    private static PanelConnectionOutcome OutcomeOfSetting(EnhanceServerSetting setting) =>
        setting switch
        {
            EnhanceServerSetting.Address => PanelConnectionOutcome.Unreachable,
            EnhanceServerSetting.TokenMissing => PanelConnectionOutcome.CredentialsMissing,
            EnhanceServerSetting.Token or EnhanceServerSetting.Organisation =>
                PanelConnectionOutcome.InvalidConfiguration,
            _ => throw new ArgumentOutOfRangeException(nameof(setting), setting, "Unknown server setting."),
        };

    /// <summary>
    /// Websites are read before subscriptions; the first failure's status is returned and the
    /// second request is not made.
    /// </summary>
    private static async Task<EnhanceReply<PanelAccount>> ReadAccountAsync(
        IEnhanceApi api,
        EnhanceCustomer customer,
        CancellationToken ct)
    {
        var sites = await api.ListWebsitesAsync(customer.Id, ct);

        if (!sites.TryGetValue(out var websites))
        {
            return EnhanceReply<PanelAccount>.Failure(sites.Status);
        }

        var subscriptions = await api.ListSubscriptionsAsync(customer.Id, ct);

        if (!subscriptions.TryGetValue(out var existing))
        {
            return EnhanceReply<PanelAccount>.Failure(subscriptions.Status);
        }

        // Only the first website and first subscription feed the account, each null when its list
        // is empty. The success carries the subscriptions reply's status.
        return EnhanceReply<PanelAccount>.Success(
            EnhanceAccountMapper.ToAccount(
                customer,
                websites.FirstOrDefault(),
                existing.FirstOrDefault(),
                api.ControlPanelUrl),
            subscriptions.Status);
    }

    /// <summary>
    /// Shared by every per-account operation. The refused and whenAbsent arguments let each caller
    /// keep its own result type and choose what a missing customer means.
    /// </summary>
    private async Task<TResult> OnAccountAsync<TResult>(
        PanelServerConnection server,
        PanelService service,
        Func<PanelRefusalReason, TResult> refused,
        TResult whenAbsent,
        Func<IEnhanceApi, EnhanceCustomer, Task<TResult>> act,
        CancellationToken ct)
    {
        // A reference that does not parse is treated like a missing customer, and no request is
        // sent.
        if (!EnhanceReference.TryParse(service.ProvisioningRef, out var customerId))
        {
            return whenAbsent;
        }

        var api = ApiFor(server);
        var reply = await api.GetCustomerAsync(customerId, ct);

        if (reply.TryGetValue(out var customer))
        {
            // The delegate receives the same client that fetched the customer, along with the
            // customer as fetched, and its result is returned unchanged.
            return await act(api, customer);
        }

        // Only a 404 counts as absent; any other failure, such as a 500, becomes a refusal mapped
        // by ForOther.
        return reply.Status == HttpStatusCode.NotFound
            ? whenAbsent
            : refused(EnhanceRefusals.ForOther(reply.Status));
    }

    private Task<PanelActionResult> SetSuspendedAsync(
        PanelServerConnection server,
        PanelService service,
        bool suspended,
        CancellationToken ct) =>
        OnAccountAsync(
            server,
            service,
            PanelActionResult.Refused,
            PanelActionResult.NotFound(),
            async (api, customer) =>
            {
                // The state from the customer just fetched is compared first, so a repeat of a
                // completed suspend or unsuspend makes no write.
                if (customer.IsSuspended == suspended)
                {
                    return PanelActionResult.AlreadyDone();
                }

                var status = await api.SetSuspendedAsync(customer.Id, suspended, ct);

                if (EnhanceStatuses.Succeeded(status))
                {
                    return PanelActionResult.Done();
                }

                // Reading the customer back confirms the change, so a retry that finds it already
                // applied is not reported as failed.
                var after = await api.GetCustomerAsync(customer.Id, ct);

                // AlreadyDone is returned only when the re-read customer shows the wanted state;
                // otherwise the refusal comes from the write's status, not the read's.
                return after.TryGetValue(out var current) && current.IsSuspended == suspended
                    ? PanelActionResult.AlreadyDone()
                    : PanelActionResult.Refused(EnhanceRefusals.ForOther(status));
            },
            ct);
}
