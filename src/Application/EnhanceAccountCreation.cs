using System.Net;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Provisioning;
using Renrelia.Hostpanel.Plugins.Enhance.Application.Interfaces;
using Microsoft.Extensions.Logging;
using Renrelia.Hostpanel.Plugins.Enhance.Domain;
using Renrelia.Hostpanel.Plugins.Enhance.Domain.Exceptions;

namespace Renrelia.Hostpanel.Plugins.Enhance.Application;

/// <summary>
/// One <c>create_account</c> run across the Enhance resources it needs: client, owner, subscription, and the
/// panel website. Every child is reached through its parent, so this walks the chain from the customer down,
/// finding what already exists rather than recreating it, since a retried <c>create_account</c> that did is
/// how Enhance comes to hold the same site twice.
/// </summary>
internal sealed class EnhanceAccountCreation
{
    private readonly IEnhanceApi _api;
    private readonly ILogger _logger;
    private readonly PanelCreateAccountContext _context;
    private readonly EnhanceNewLogin _login;
    private Guid _customerId;
    private bool _customerCreatedNow;
    private Guid? _ownerId;
    private Guid _loginId;
    private int _subscriptionId;
    private string _domain;

    public EnhanceAccountCreation(IEnhanceApi api, ILogger logger, PanelCreateAccountContext context, EnhanceNewLogin login)
    {
        _api = api;
        _logger = logger;
        _context = context;
        _login = login;
    }

    public async Task<PanelCreateResult> RunAsync(CancellationToken ct)
    {
        // Each step runs only when the one before returned null, so the first refusal stops the
        // chain. The order matters: the owner, subscription and website steps all use _customerId,
        // and the website is created under _subscriptionId.
        var refusal = await EnsureCustomerAsync(ct) ?? await EnsureOwnerAsync(ct) ?? await EnsureSubscriptionAsync(ct) ?? await EnsureWebsiteAsync(ct);
        if (refusal is { } reason)
        {
            // The rollback runs before the refusal is returned and may throw, in which case no
            // refusal result is returned.
            await RollBackAsync(ct);
            _logger.LogWarning("Enhance refused to create the account of service {ServiceId} ({Reason}).", _context.Service.ServiceId, reason);
            return PanelCreateResult.Refused(reason);
        }

        // The remote reference is the customer's id, not the website's or the subscription's.
        var remoteId = EnhanceReference.Format(_customerId);
        if (_customerCreatedNow)
        {
            _logger.LogInformation("Enhance account created for service {ServiceId} on server {ServerId}.", _context.Service.ServiceId, _context.Server.ServerId);
            return PanelCreateResult.Created(remoteId, _api.ControlPanelUrl);
        }
        // A customer that was found or adopted ends here even when this run added the owner,
        // subscription or website beneath it.
        return PanelCreateResult.AlreadyExists(remoteId, _domain, _api.ControlPanelUrl);
    }

    private async Task<PanelRefusalReason?> EnsureCustomerAsync(CancellationToken ct)
    {
        var existing = await _api.FindCustomerAsync(_context.Username, ct);
        if (existing.TryGetValue(out var customer))
        {
            _customerId = customer.Id;
            // OwnerId may be null, and then EnsureOwnerAsync adds an owner.
            _ownerId = customer.OwnerId;
            return null;
        }
        // A different refusal says a fault, not an answer, so it is refused rather than read as no customer
        if (existing.Status is not HttpStatusCode.NotFound)
        {
            return EnhanceRefusals.ForOther(existing.Status);
        }
        // The panel holds no plan by the package's name: that, not a missing customer, is what stops the
        // account, so it is refused before a customer is created.
        var plan = await EnhancePlans.FindAsync(_api, _context.Package.Name, ct);
        if (!plan.TryGetValue(out _))
        {
            return EnhanceRefusals.ForSubscription(plan.Status);
        }
        var created = await _api.CreateCustomerAsync(_context.Username, ct);
        if (created.TryGetValue(out var customerId))
        {
            _customerId = customerId;
            // This flag is the only thing that lets RollBackAsync delete the customer.
            _customerCreatedNow = true;
            return null;
        }
        // 409 says the username is spoken for — and a second create_account that lost a race to the first
        // would otherwise be refused though the account it wants now exists
        if (created.Status is HttpStatusCode.Conflict)
        {
            // An adopted customer leaves _customerCreatedNow false, so a later refusal never
            // deletes it.
            return await AdoptCustomerCreatedMeanwhileAsync(ct);
        }
        return EnhanceRefusals.ForCustomer(created.Status);
    }

    /// <summary>
    /// Reads the customer a losing <c>create_account</c> ran into, so the run goes on with the one that exists.
    /// </summary>
    private async Task<PanelRefusalReason?> AdoptCustomerCreatedMeanwhileAsync(CancellationToken ct)
    {
        var reread = await _api.FindCustomerAsync(_context.Username, ct);
        if (!reread.TryGetValue(out var customer))
        {
            // The create said taken and the read then finds nothing, which is a fault over what was read
            return EnhanceRefusals.ForOther(HttpStatusCode.Conflict);
        }
        _customerId = customer.Id;
        _ownerId = customer.OwnerId;
        return null;
    }

    private async Task<PanelRefusalReason?> EnsureOwnerAsync(CancellationToken ct)
    {
        // When an owner is already named, the login step is skipped and _loginId is never set.
        if (_ownerId is not null)
        {
            return null;
        }
        var read = await _api.ListMembersAsync(_customerId, ct);
        if (!read.TryGetValue(out var members))
        {
            // A fault while reading the account is not that it has no owner, so creating one over it would not answer that
            return EnhanceRefusals.ForOther(read.Status);
        }
        // The login comes first because its id is what picks out an existing member below.
        var login = await EnsureLoginAsync(ct);
        if (login is not null)
        {
            return login;
        }
        // A member already tied to this login is reused, so a retry does not add a second member.
        var existing = members.FirstOrDefault(member => member.LoginId == _loginId);
        if (existing is not null)
        {
            return await SetOwnerAsync(existing.Id, ct);
        }
        var created = await _api.CreateMemberAsync(_customerId, _loginId, ct);
        if (created.TryGetValue(out var memberId))
        {
            return await SetOwnerAsync(memberId, ct);
        }
        return EnhanceRefusals.ForOther(created.Status);
    }

    /// <summary>
    /// A retry finds the login a first attempt left behind rather than asking to create one at an address
    /// Enhance already holds.
    /// </summary>
    private async Task<PanelRefusalReason?> EnsureLoginAsync(CancellationToken ct)
    {
        var existing = await _api.FindLoginAsync(_customerId, _login.Email, ct);
        if (existing.TryGetValue(out var loginId))
        {
            _loginId = loginId;
            return null;
        }
        // A different refusal says a fault, not an answer, so it is refused rather than read as no login
        if (existing.Status is not HttpStatusCode.NotFound)
        {
            return EnhanceRefusals.ForOther(existing.Status);
        }
        var created = await _api.CreateLoginAsync(_customerId, _login, ct);
        if (created.TryGetValue(out var createdLoginId))
        {
            _loginId = createdLoginId;
            return null;
        }
        return EnhanceRefusals.ForLogin(created.Status);
    }

    private async Task<PanelRefusalReason?> SetOwnerAsync(Guid memberId, CancellationToken ct)
    {
        var status = await _api.SetOwnerAsync(_customerId, memberId, ct);
        return EnhanceStatuses.Succeeded(status) ? null : EnhanceRefusals.ForOther(status);
    }

    private async Task<PanelRefusalReason?> EnsureSubscriptionAsync(CancellationToken ct)
    {
        var existing = await _api.ListSubscriptionsAsync(_customerId, ct);
        if (!existing.TryGetValue(out var subscriptions))
        {
            return EnhanceRefusals.ForOther(existing.Status);
        }
        // Any existing subscription counts, and the first one is used. Its plan is not compared
        // with the package.
        if (subscriptions.Count > 0)
        {
            _subscriptionId = subscriptions[0].Id;
            return null;
        }
        // The plan is read again here, because a customer that was found skipped the check in
        // EnsureCustomerAsync.
        var plan = await EnhancePlans.FindAsync(_api, _context.Package.Name, ct);
        if (!plan.TryGetValue(out var givenPlan))
        {
            return EnhanceRefusals.ForSubscription(plan.Status);
        }
        var created = await _api.CreateSubscriptionAsync(_customerId, givenPlan.Id, ct);
        if (created.TryGetValue(out var id))
        {
            _subscriptionId = id;
            return null;
        }
        return EnhanceRefusals.ForSubscription(created.Status);
    }

    private async Task<PanelRefusalReason?> EnsureWebsiteAsync(CancellationToken ct)
    {
        var existing = await _api.ListWebsitesAsync(_customerId, ct);
        if (!existing.TryGetValue(out var websites))
        {
            return EnhanceRefusals.ForOther(existing.Status);
        }
        // Any existing website counts. The first one's domain is reported, and it may differ from
        // the domain asked for.
        if (websites.Count > 0)
        {
            _domain = websites[0].Domain;
            return null;
        }
        var created = await _api.CreateWebsiteAsync(_customerId, _context.DomainName, _subscriptionId, ct);
        if (!created.TryGetValue(out _))
        {
            return EnhanceRefusals.ForWebsite(created.Status);
        }
        // The create's returned value is not read, so the domain recorded is the one that was
        // asked for.
        _domain = _context.DomainName;
        return null;
    }

    /// <summary>
    /// Only the customer this run created is deleted — one it found already existing may already hold a site the
    /// reseller keeps. A delete that fails throws, since the account's state on the panel is then unknown.
    /// </summary>
    private async Task RollBackAsync(CancellationToken ct)
    {
        if (!_customerCreatedNow)
        {
            return;
        }
        var deleted = await _api.DeleteCustomerAsync(_customerId, ct);
        // 404 counts as already removed, so a rollback that meets a customer already gone does not
        // throw.
        if (!EnhanceStatuses.Succeeded(deleted) && deleted is not HttpStatusCode.NotFound)
        {
            throw new EnhanceProtocolException(Domain.Enums.EnhanceFailureKind.RollbackFailed, "The account could not be removed after its create was refused, so its state on the panel is unknown.");
        }
    }
}
