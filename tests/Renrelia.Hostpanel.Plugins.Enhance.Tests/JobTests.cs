using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Provisioning;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.Enhance.Domain;
using Xunit;

namespace Renrelia.Hostpanel.Plugins.Enhance.Tests;

/// <summary>
/// One test a job: the provider, created as the example host creates it, against a fresh panel stand-in.
/// </summary>
public sealed class JobTests
{
    private static readonly CancellationToken None = CancellationToken.None;

    [Fact]
    public async Task TestConnection_reports_the_panels_version_and_customer_count()
    {
        await using var panel = await TestPanel.StartAsync();
        await panel.CreateAsync("alice");

        var result = await panel.Provider.TestConnectionAsync(new(panel.Server), None);

        Assert.Equal(PanelConnectionTestResult.Connected("12.0.0-stand-in", 1), result);
    }

    [Fact]
    public async Task ListPackages_lists_each_plan_name_once()
    {
        // The argument names the third plan, index 2, Starter again. The listing must still hold
        // Starter once, in the order the names first appear.
        await using var panel = await TestPanel.StartAsync(null, "--Panel:Plans:2:Name=Starter");

        var result = await panel.Provider.ListPackagesAsync(new(panel.Server), None);

        Assert.Equal(["Starter", "Business"], result.Value!.Select(package => package.Name));
    }

    /// <summary>
    /// Under ProvisioningPanel, a space in the username and a leading hyphen in a label both fail.
    /// ClientPanelSite accepts a space and a dotless domain such as localhost, but still rejects a
    /// tab and a blank domain.
    /// </summary>
    [Theory]
    [InlineData(PanelAccountNameUse.ProvisioningPanel, "alice_01", "example.com", true, true)]
    [InlineData(PanelAccountNameUse.ProvisioningPanel, "alice smith", "-bad-.example", false, false)]
    [InlineData(PanelAccountNameUse.ClientPanelSite, "alice smith", "localhost", true, true)]
    [InlineData(PanelAccountNameUse.ClientPanelSite, "alice\tsmith", "   ", false, false)]
    public async Task CheckAccountNames_judges_each_name_by_the_use(
        PanelAccountNameUse use, string username, string domain, bool usernameValid, bool domainValid)
    {
        await using var panel = await TestPanel.StartAsync();

        var check = await panel.Provider.CheckAccountNamesAsync(new(use, username, domain), None);

        Assert.Equal(new PanelAccountNamesCheck(usernameValid, domainValid), check);
    }

    [Fact]
    public async Task CreateAccount_makes_the_customer_its_owner_login_subscription_and_website()
    {
        await using var panel = await TestPanel.StartAsync();

        var result = await panel.CreateAsync("alice");

        Assert.Equal(PanelResultKind.Created, result.Kind);
        Assert.Equal($"http://localhost:{panel.Port}/", result.ControlPanelUrl);
        // RemoteId is the customer id, so orgs/{RemoteId} reads that customer and, below, lists
        // its logins and websites.
        var customer = (await panel.ReadAsync($"orgs/{result.RemoteId}"))!.Value;
        Assert.Equal("alice", customer.GetProperty("name").GetString());
        var login = Assert.Single(await panel.ItemsAsync($"orgs/{result.RemoteId}/logins"));
        Assert.Equal("alice@example.com", login.GetProperty("email").GetString());
        // The created login must be the one the customer was given as owner.
        Assert.Equal(login.GetProperty("id").GetGuid(), customer.GetProperty("ownerLoginId").GetGuid());
        // Subscriptions are listed under the configured organisation as well as the customer.
        var subscription = Assert.Single(
            await panel.ItemsAsync($"orgs/{panel.Server.AccountId}/customers/{result.RemoteId}/subscriptions"));
        Assert.Equal("Starter", subscription.GetProperty("planName").GetString());
        var website = Assert.Single(await panel.ItemsAsync($"orgs/{result.RemoteId}/websites"));
        Assert.Equal("alice.example.com", website.GetProperty("domain").GetProperty("domain").GetString());
    }

    [Fact]
    public async Task ListAccounts_reads_each_account_with_its_domain_status_and_plan()
    {
        await using var panel = await TestPanel.StartAsync();
        var reference = await panel.CreatedAsync("alice");

        var result = await panel.Provider.ListAccountsAsync(new(panel.Server), None);

        var expected = new PanelAccount(
            reference, "alice.example.com", PanelAccountStatus.Active, "Starter", $"http://localhost:{panel.Port}/");
        Assert.Equal(expected, Assert.Single(result.Accounts));
        // One account fits on one page, so no cursor follows.
        Assert.Null(result.NextCursor);
    }

    [Fact]
    public async Task SuspendAccount_suspends_the_customer()
    {
        await using var panel = await TestPanel.StartAsync();
        var reference = await panel.CreatedAsync("alice");

        var result = await panel.Provider.SuspendAccountAsync(new(panel.Server, TestPanel.Service(reference)), None);

        Assert.Equal(PanelActionResult.Done(), result);
        Assert.Equal("suspended", (await panel.ReadAsync($"orgs/{reference}"))!.Value.GetProperty("status").GetString());
    }

    [Fact]
    public async Task UnsuspendAccount_makes_the_customer_active_again()
    {
        await using var panel = await TestPanel.StartAsync();
        var reference = await panel.CreatedAsync("alice");
        // Suspended first, so the unsuspend has something to undo.
        await panel.Provider.SuspendAccountAsync(new(panel.Server, TestPanel.Service(reference)), None);

        var result = await panel.Provider.UnsuspendAccountAsync(new(panel.Server, TestPanel.Service(reference)), None);

        Assert.Equal(PanelActionResult.Done(), result);
        Assert.Equal("active", (await panel.ReadAsync($"orgs/{reference}"))!.Value.GetProperty("status").GetString());
    }

    [Fact]
    public async Task ChangePackage_moves_the_subscription_to_the_named_plan()
    {
        await using var panel = await TestPanel.StartAsync();
        var reference = await panel.CreatedAsync("alice");

        var result = await panel.Provider.ChangePackageAsync(
            new(panel.Server, TestPanel.Service(reference), TestPanel.Package("Business")), None);

        Assert.Equal(PanelActionResult.Done(), result);
        var subscription = Assert.Single(
            await panel.ItemsAsync($"orgs/{panel.Server.AccountId}/customers/{reference}/subscriptions"));
        Assert.Equal("Business", subscription.GetProperty("planName").GetString());
    }

    [Fact]
    public async Task ChangePassword_sets_the_owner_logins_password()
    {
        await using var panel = await TestPanel.StartAsync();
        var reference = await panel.CreatedAsync("alice");

        var result = await panel.Provider.ChangePasswordAsync(
            new(panel.Server, TestPanel.Service(reference), "N3w!password"), None);

        Assert.Equal(PanelActionResult.Done(), result);
    }

    [Fact]
    public async Task CreateSsoLink_issues_an_https_link_on_the_panels_host_and_port()
    {
        await using var panel = await TestPanel.StartAsync();
        var reference = await panel.CreatedAsync("alice");
        // The owner member id is read first, because the link is issued for that member.
        var owner = (await panel.ReadAsync($"orgs/{reference}"))!.Value.GetProperty("ownerId").GetGuid();

        var result = await panel.Provider.CreateSsoLinkAsync(new(panel.Server, TestPanel.Service(reference)), None);

        Assert.Equal(PanelResultKind.Issued, result.Kind);
        Assert.StartsWith($"https://127.0.0.1:{panel.Port}/sso/{owner}?token=", result.Url);
    }

    [Fact]
    public async Task GetUsage_reads_the_plans_limits_in_bytes()
    {
        await using var panel = await TestPanel.StartAsync();
        var reference = await panel.CreatedAsync("alice");
        var before = DateTimeOffset.UtcNow;

        var result = await panel.Provider.GetUsageAsync(new(panel.Server, TestPanel.Service(reference)), None);

        var usage = result.Usage!;
        Assert.Equal(
            (0L, 1024 * EnhanceMegabytes.BytesPerMegabyte, 0L, 10240 * EnhanceMegabytes.BytesPerMegabyte),
            (usage.DiskUsedBytes, usage.DiskLimitBytes, usage.BandwidthUsedBytes, usage.BandwidthLimitBytes));
        // ReadAt must fall between the moment before the call and now.
        Assert.InRange(usage.ReadAt, before, DateTimeOffset.UtcNow);
    }

    [Fact]
    public async Task GetLoginDetails_hands_out_the_owners_email_domain_ip_and_panel_address()
    {
        await using var panel = await TestPanel.StartAsync();
        var reference = await panel.CreatedAsync("alice");

        var result = await panel.Provider.GetLoginDetailsAsync(new(panel.Server, TestPanel.Service(reference)), None);

        var expected = new PanelLoginDetails(
            "alice@example.com", null, "alice.example.com", "127.0.0.1", $"http://localhost:{panel.Port}/");
        Assert.Equal(ValueResult<PanelLoginDetails, PanelRefusalReason>.Done(expected), result);
    }

    [Fact]
    public async Task TerminateAccount_deletes_the_customer()
    {
        await using var panel = await TestPanel.StartAsync();
        var reference = await panel.CreatedAsync("alice");

        var result = await panel.Provider.TerminateAccountAsync(new(panel.Server, TestPanel.Service(reference)), None);

        Assert.Equal(PanelActionResult.Done(), result);
        // A null read means the customer route now answers not found.
        Assert.Null(await panel.ReadAsync($"orgs/{reference}"));
    }
}
