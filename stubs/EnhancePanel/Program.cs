// Stands in for an Enhance control panel, a server that commands other machines and can't be had here. It
// keeps its customers and all beneath them in memory and answers, on loopback, the routes of the panel's REST
// API that the plug-in's EnhanceApiClient calls, in the shapes that client reads.
namespace EnhancePanel;

/// <summary>Starts the stand-in panel.</summary>
public static class Program
{
    public static void Main(string[] args) => Build(args).Run();

    /// <summary>
    /// Builds the stand-in from appsettings.json beside it, each setting overridable by <paramref name="args" />
    /// (e.g. <c>--Panel:Token=…</c>, <c>--urls http://127.0.0.1:5080</c>).
    /// </summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(
            new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        var settings = builder.Configuration.GetSection("Panel").Get<PanelSettings>()
            ?? throw new InvalidOperationException("The Panel settings are missing.");
        var store = new PanelStore(settings);
        var app = builder.Build();

        // Every route asks for the configured token.
        app.Use(async (context, next) =>
        {
            if (context.Request.Headers.Authorization != $"Bearer {settings.Token}")
            {
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                return;
            }

            await next(context);
        });

        var api = app.MapGroup("/api");
        api.MapGet("version", () => Results.Json(settings.Version));
        api.MapGet("orgs/{org:guid}/customers", (Guid org, int? offset, int? limit, string? search) =>
            store.ListCustomers(org, offset ?? 0, limit ?? 100, search));
        api.MapPost("orgs/{org:guid}/customers", (Guid org, NameBody body) => store.CreateCustomer(org, body));
        api.MapGet("orgs/{id:guid}", (Guid id) => store.ReadCustomer(id));
        api.MapPatch("orgs/{id:guid}", (Guid id, SuspendBody body) => store.SetSuspended(id, body));
        api.MapDelete("orgs/{id:guid}", (Guid id) => store.DeleteCustomer(id));
        api.MapPost("logins", (Guid orgId, LoginBody body) => store.CreateLogin(orgId, body));
        api.MapGet("orgs/{id:guid}/logins", (Guid id, int? offset, int? limit) =>
            store.ListLogins(id, offset ?? 0, limit ?? 100));
        api.MapPut("v2/logins/{id:guid}/password", (Guid id, PasswordBody body) => store.SetPassword(id, body));
        api.MapGet("orgs/{id:guid}/members", (Guid id, int? offset, int? limit) =>
            store.ListMembers(id, offset ?? 0, limit ?? 100));
        api.MapPost("orgs/{id:guid}/members", (Guid id, MemberBody body) => store.CreateMember(id, body));
        api.MapPut("orgs/{id:guid}/owner", (Guid id, OwnerBody body) => store.SetOwner(id, body));
        api.MapGet("orgs/{id:guid}/members/{member:guid}/sso", (Guid id, Guid member, HttpRequest request) =>
            store.CreateLoginLink(id, member, request.Host));
        api.MapGet("orgs/{org:guid}/plans", (Guid org, int? offset, int? limit) =>
            store.ListPlans(org, offset ?? 0, limit ?? 100));
        api.MapGet("orgs/{org:guid}/customers/{id:guid}/subscriptions", (Guid org, Guid id, int? offset, int? limit) =>
            store.ListSubscriptions(org, id, offset ?? 0, limit ?? 100));
        api.MapPost("orgs/{org:guid}/customers/{id:guid}/subscriptions", (Guid org, Guid id, PlanBody body) =>
            store.CreateSubscription(org, id, body));
        api.MapPatch("orgs/{id:guid}/subscriptions/{subscription:int}", (Guid id, int subscription, PlanBody body) =>
            store.ChangePlan(id, subscription, body));
        api.MapGet("orgs/{id:guid}/subscriptions/{subscription:int}/bandwidth", (Guid id, int subscription) =>
            store.ReadBandwidth(id, subscription));
        api.MapGet("orgs/{id:guid}/websites", (Guid id, int? offset, int? limit) =>
            store.ListWebsites(id, offset ?? 0, limit ?? 100));
        api.MapPost("orgs/{id:guid}/websites", (Guid id, WebsiteBody body) => store.CreateWebsite(id, body));
        return app;
    }
}
