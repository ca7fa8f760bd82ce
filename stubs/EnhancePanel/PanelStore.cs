// Part of the stand-in for an Enhance control panel.
using System.Security.Cryptography;

namespace EnhancePanel;

/// <summary>
/// The stand-in panel's customers and all beneath them, held in memory, and what each route does to them.
/// One lock guards it all.
/// </summary>
internal sealed class PanelStore(PanelSettings settings)
{
    private readonly object _gate = new();
    /// <summary>
    /// Customers and everything beneath them live only in this list, so all of them are lost
    /// whenever the process stops, unlike a real panel, which keeps its accounts across restarts.
    /// </summary>
    private readonly List<Customer> _customers = [];
    private int _lastSubscriptionId;

    public IResult ListCustomers(Guid org, int offset, int limit, string? search)
    {
        lock (_gate)
        {
            if (org != settings.OrganisationId)
            {
                return Results.NotFound();
            }

            var matching = _customers.Where(customer =>
                search is null || customer.Name.Contains(search, StringComparison.OrdinalIgnoreCase));
            return Page(matching.Select(Org), offset, limit);
        }
    }

    public IResult ReadCustomer(Guid id)
    {
        lock (_gate)
        {
            return Find(id) is { } customer ? Results.Json(Org(customer)) : Results.NotFound();
        }
    }

    public IResult CreateCustomer(Guid org, NameBody body)
    {
        lock (_gate)
        {
            if (org != settings.OrganisationId)
            {
                return Results.NotFound();
            }

            if (_customers.Any(customer => customer.Name == body.Name))
            {
                return Results.Conflict();
            }

            var created = new Customer(Guid.NewGuid(), body.Name);
            _customers.Add(created);
            return Results.Json(new { id = created.Id });
        }
    }

    public IResult SetSuspended(Guid id, SuspendBody body) => OnCustomer(id, customer =>
    {
        customer.IsSuspended = body.IsSuspended;
        return Results.NoContent();
    });

    /// <summary>Removes the customer with its logins, members, subscriptions and websites.</summary>
    public IResult DeleteCustomer(Guid id) => OnCustomer(id, customer =>
    {
        _customers.Remove(customer);
        return Results.NoContent();
    });

    /// <summary>An unknown customer is answered 400, since the panel documents no 404 for this create.</summary>
    public IResult CreateLogin(Guid orgId, LoginBody body)
    {
        lock (_gate)
        {
            if (Find(orgId) is not { } customer)
            {
                return Results.BadRequest();
            }

            if (customer.Logins.Any(login => string.Equals(login.Email, body.Email, StringComparison.OrdinalIgnoreCase)))
            {
                return Results.Conflict();
            }

            var created = new Login(Guid.NewGuid(), body.Email) { Password = body.Password };
            customer.Logins.Add(created);
            return Results.Json(new { id = created.Id });
        }
    }

    /// <summary>An unknown customer is answered 403, the one refusal the panel documents for this listing.</summary>
    public IResult ListLogins(Guid id, int offset, int limit)
    {
        lock (_gate)
        {
            return Find(id) is { } customer
                ? Page(customer.Logins.Select(login => new { id = login.Id, email = login.Email }), offset, limit)
                : Results.StatusCode(StatusCodes.Status403Forbidden);
        }
    }

    public IResult SetPassword(Guid loginId, PasswordBody body)
    {
        lock (_gate)
        {
            var login = _customers.SelectMany(customer => customer.Logins).FirstOrDefault(l => l.Id == loginId);
            if (login is null)
            {
                return Results.NotFound();
            }

            if (string.IsNullOrWhiteSpace(body.NewPassword))
            {
                return Results.BadRequest();
            }

            login.Password = body.NewPassword;
            return Results.NoContent();
        }
    }

    public IResult ListMembers(Guid id, int offset, int limit) => OnCustomer(id, customer =>
        Page(customer.Members.Select(member => new { id = member.Id, loginId = member.LoginId }), offset, limit));

    public IResult CreateMember(Guid id, MemberBody body) => OnCustomer(id, customer =>
    {
        if (customer.Logins.All(login => login.Id != body.LoginId))
        {
            return Results.NotFound();
        }

        var created = new Member(Guid.NewGuid(), body.LoginId);
        customer.Members.Add(created);
        return Results.Json(new { id = created.Id });
    });

    public IResult SetOwner(Guid id, OwnerBody body) => OnCustomer(id, customer =>
    {
        if (customer.Members.FirstOrDefault(member => member.Id == body.MemberId) is not { } member)
        {
            return Results.NotFound();
        }

        customer.OwnerId = member.Id;
        customer.OwnerLoginId = member.LoginId;
        return Results.NoContent();
    });

    /// <summary>A link on the host and port the request came to, carrying a fresh random token.</summary>
    public IResult CreateLoginLink(Guid id, Guid memberId, HostString host)
    {
        lock (_gate)
        {
            if (Find(id)?.Members.Any(member => member.Id == memberId) is not true)
            {
                return Results.StatusCode(StatusCodes.Status403Forbidden);
            }

            var token = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(16));
            return Results.Json($"https://{host}/sso/{memberId}?token={token}");
        }
    }

    public IResult ListPlans(Guid org, int offset, int limit) => org == settings.OrganisationId
        ? Page(settings.Plans.Select((plan, index) => new { id = index + 1, name = plan.Name }), offset, limit)
        : Results.NotFound();

    public IResult ListSubscriptions(Guid org, Guid id, int offset, int limit) => OnCustomer(org, id, customer =>
        Page(customer.Subscriptions.Select(SubscriptionWire), offset, limit));

    public IResult CreateSubscription(Guid org, Guid id, PlanBody body) => OnCustomer(org, id, customer =>
    {
        if (PlanOf(body.PlanId) is null)
        {
            return Results.NotFound();
        }

        var created = new Subscription(++_lastSubscriptionId) { PlanId = body.PlanId };
        customer.Subscriptions.Add(created);
        return Results.Json(new { id = created.Id });
    });

    public IResult ChangePlan(Guid id, int subscriptionId, PlanBody body) => OnCustomer(id, customer =>
    {
        var subscription = customer.Subscriptions.FirstOrDefault(s => s.Id == subscriptionId);
        if (subscription is null || PlanOf(body.PlanId) is null)
        {
            return Results.NotFound();
        }

        subscription.PlanId = body.PlanId;
        return Results.NoContent();
    });

    /// <summary>Nothing runs on a stand-in, so no bandwidth is used.</summary>
    public IResult ReadBandwidth(Guid id, int subscriptionId) => OnCustomer(id, customer =>
        customer.Subscriptions.Any(s => s.Id == subscriptionId) ? Results.Json(0L) : Results.NotFound());

    public IResult ListWebsites(Guid id, int offset, int limit) => OnCustomer(id, customer =>
        Page(customer.Websites.Select(website => new
        {
            id = website.Id,
            domain = new { domain = website.Domain },
            status = "active",
        }), offset, limit));

    public IResult CreateWebsite(Guid id, WebsiteBody body) => OnCustomer(id, customer =>
    {
        if (customer.Subscriptions.All(subscription => subscription.Id != body.SubscriptionId))
        {
            return Results.NotFound();
        }

        if (_customers.SelectMany(c => c.Websites).Any(website =>
                string.Equals(website.Domain, body.Domain, StringComparison.OrdinalIgnoreCase)))
        {
            return Results.BadRequest();
        }

        var created = new Website(Guid.NewGuid(), body.Domain);
        customer.Websites.Add(created);
        return Results.Json(new { id = created.Id });
    });

    private static IResult Page<T>(IEnumerable<T> all, int offset, int limit)
    {
        var items = all.ToList();
        return Results.Json(new { items = items.Skip(offset).Take(limit), total = items.Count });
    }

    private static object Org(Customer customer) => new
    {
        id = customer.Id,
        name = customer.Name,
        status = customer.IsSuspended ? "suspended" : "active",
        ownerId = customer.OwnerId,
        ownerLoginId = customer.OwnerLoginId,
    };

    /// <summary>A subscription with its plan's limits; nothing runs on a stand-in, so nothing is used.</summary>
    private object SubscriptionWire(Subscription subscription)
    {
        var plan = PlanOf(subscription.PlanId)!;
        return new
        {
            id = subscription.Id,
            planName = plan.Name,
            status = "active",
            resources = new[]
            {
                new { name = "diskspace", total = plan.DiskMegabytes, usage = 0L },
                new { name = "transfer", total = plan.TransferMegabytes, usage = 0L },
            },
        };
    }

    private Customer? Find(Guid id) => _customers.FirstOrDefault(customer => customer.Id == id);

    private PlanSettings? PlanOf(int planId) => settings.Plans.ElementAtOrDefault(planId - 1);

    /// <summary>Acts on a customer under the lock, or answers 404 for an unknown one.</summary>
    private IResult OnCustomer(Guid id, Func<Customer, IResult> act)
    {
        lock (_gate)
        {
            return Find(id) is { } customer ? act(customer) : Results.NotFound();
        }
    }

    /// <summary>The same, on a route under the configured organisation.</summary>
    private IResult OnCustomer(Guid org, Guid id, Func<Customer, IResult> act) =>
        org == settings.OrganisationId ? OnCustomer(id, act) : Results.NotFound();

    private sealed record Customer(Guid Id, string Name)
    {
        public bool IsSuspended { get; set; }

        public Guid? OwnerId { get; set; }

        public Guid? OwnerLoginId { get; set; }

        public List<Login> Logins { get; } = [];

        public List<Member> Members { get; } = [];

        public List<Subscription> Subscriptions { get; } = [];

        public List<Website> Websites { get; } = [];
    }

    private sealed record Login(Guid Id, string Email)
    {
        public required string Password { get; set; }
    }

    private sealed record Member(Guid Id, Guid LoginId);

    private sealed record Subscription(int Id)
    {
        public required int PlanId { get; set; }
    }

    private sealed record Website(Guid Id, string Domain);
}

public sealed record NameBody(string Name);

public sealed record SuspendBody(bool IsSuspended);

public sealed record LoginBody(string Email, string Name, string Password);

public sealed record MemberBody(Guid LoginId, IReadOnlyList<string> Roles);

public sealed record OwnerBody(Guid MemberId);

public sealed record PasswordBody(string NewPassword);

public sealed record PlanBody(int PlanId);

public sealed record WebsiteBody(string Domain, int SubscriptionId);
