using System.Net;
using System.Net.Sockets;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Provisioning;
using Hostpanel.Sdk.Plugins.Results;
using Xunit;

namespace Renrelia.Hostpanel.Plugins.Enhance.Tests;

/// <summary>
/// The rules, branches and error paths the jobs rest on, through the provider against the panel stand-in.
/// </summary>
public sealed class JobRuleTests
{
    private static readonly CancellationToken None = CancellationToken.None;

    /// <summary>
    /// Each row breaks one input: a username with a space, a domain with no dot, a blank password,
    /// an email whose domain has no dot, and a package that names no plan. Each must be refused
    /// with its own reason.
    /// </summary>
    [Theory]
    [InlineData("bad name", "carol.example.com", "S3cret!pw", "carol@example.com", "Starter", PanelRefusalReason.UsernameUnavailable)]
    [InlineData("carol", "carol", "S3cret!pw", "carol@example.com", "Starter", PanelRefusalReason.DomainUnavailable)]
    [InlineData("carol", "carol.example.com", " ", "carol@example.com", "Starter", PanelRefusalReason.PasswordRejected)]
    [InlineData("carol", "carol.example.com", "S3cret!pw", "carol@localhost", "Starter", PanelRefusalReason.ValidationFailed)]
    [InlineData("carol", "carol.example.com", "S3cret!pw", "carol@example.com", "Gold", PanelRefusalReason.UnknownEntity)]
    public async Task CreateAccount_refuses_a_bad_input_or_unknown_package_before_anything_is_written(
        string username, string domain, string password, string email, string package, PanelRefusalReason reason)
    {
        await using var panel = await TestPanel.StartAsync();

        var result = await panel.Provider.CreateAccountAsync(
            new(panel.Server, TestPanel.Service(""), new PanelClient(email, null), TestPanel.Package(package),
                username, domain, password),
            None);

        Assert.Equal(PanelCreateResult.Refused(reason), result);
        // No customer may remain in the organisation afterwards.
        Assert.Empty(await panel.ItemsAsync($"orgs/{panel.Server.AccountId}/customers"));
    }

    [Fact]
    public async Task CreateAccount_run_again_for_the_same_username_finds_the_account()
    {
        await using var panel = await TestPanel.StartAsync();
        var first = await panel.CreateAsync("alice");

        // The repeat names another domain, yet it is answered with the first account's reference,
        // domain and panel address, so the username alone finds the account.
        var again = await panel.CreateAsync("alice", "other.example.com");

        Assert.Equal(
            PanelCreateResult.AlreadyExists(first.RemoteId!, "alice.example.com", first.ControlPanelUrl!), again);
        // A single customer shows that the repeat created nothing.
        Assert.Single(await panel.ItemsAsync($"orgs/{panel.Server.AccountId}/customers"));
    }

    [Fact]
    public async Task CreateAccount_refused_after_the_customer_was_made_rolls_the_customer_back()
    {
        await using var panel = await TestPanel.StartAsync();
        var first = await panel.CreateAsync("alice");

        var second = await panel.CreateAsync("bob", "alice.example.com");

        Assert.Equal(PanelCreateResult.Refused(PanelRefusalReason.FixDomain), second);
        var customer = Assert.Single(await panel.ItemsAsync($"orgs/{panel.Server.AccountId}/customers"));
        Assert.Equal(first.RemoteId, customer.GetProperty("id").GetString());
    }

    [Fact]
    public async Task ListAccounts_pages_every_customer_once_in_reference_order()
    {
        await using var panel = await TestPanel.StartAsync();
        // More than the client's page of 100, so the panel's listing is read over two pages as well.
        for (var index = 0; index < 105; index++)
        {
            await panel.PostAsync($"orgs/{panel.Server.AccountId}/customers", new { name = $"customer{index}" });
        }

        var references = new List<string>();
        var sizes = new List<int>();
        string? cursor = null;
        do
        {
            var page = await panel.Provider.ListAccountsAsync(new(panel.Server, cursor), None);
            references.AddRange(page.Accounts.Select(account => account.Reference));
            sizes.Add(page.Accounts.Count);
            cursor = page.NextCursor;
        }
        while (cursor is not null);

        // Pages hold 25 accounts: 105 = 4 × 25 + 5, and the fifth page ends the loop with a null
        // cursor.
        Assert.Equal([25, 25, 25, 25, 5], sizes);
        // Sorting ordinally and dropping duplicates must change nothing, so the pages come back in
        // ordinal order with no account seen twice.
        Assert.Equal(references.Order(StringComparer.Ordinal).Distinct(), references);
        Assert.Equal(105, references.Count);
    }

    [Theory]
    [InlineData("ApiToken", "wrong", PanelConnectionOutcome.CredentialsRejected)]
    [InlineData("ApiToken", " ", PanelConnectionOutcome.CredentialsMissing)]
    [InlineData("AccountId", "not-an-id", PanelConnectionOutcome.InvalidConfiguration)]
    [InlineData("AccountId", "0b9f4c1e-2d3a-4b5c-8d7e-6f5a4b3c2d1e", PanelConnectionOutcome.InvalidConfiguration)]
    [InlineData("Port", "closed", PanelConnectionOutcome.Unreachable)]
    public async Task TestConnection_tells_each_failure_apart(string setting, string value, PanelConnectionOutcome outcome)
    {
        if (value == "closed")
        {
            using var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            value = $"{((IPEndPoint)listener.LocalEndpoint).Port}";
        }

        await using var panel = await TestPanel.StartAsync([new($"Server:{setting}", value)]);

        var result = await panel.Provider.TestConnectionAsync(new(panel.Server), None);

        // A blank token is told apart from a wrong one, and the well-formed account id must fail
        // as InvalidConfiguration just as the malformed one does.
        Assert.Equal(PanelConnectionTestResult.Failed(outcome), result);
    }

    [Fact]
    public async Task Repeated_actions_are_already_done()
    {
        await using var panel = await TestPanel.StartAsync();
        var kept = TestPanel.Service(await panel.CreatedAsync("alice"));
        var gone = TestPanel.Service(await panel.CreatedAsync("bob"));
        // Alice is suspended and bob terminated first, so each call below repeats a finished
        // action. The package change asks for Starter, the plan the account was created on.
        await panel.Provider.SuspendAccountAsync(new(panel.Server, kept), None);
        await panel.Provider.TerminateAccountAsync(new(panel.Server, gone), None);

        PanelActionResult[] again =
        [
            await panel.Provider.SuspendAccountAsync(new(panel.Server, kept), None),
            await panel.Provider.ChangePackageAsync(new(panel.Server, kept, TestPanel.Package("Starter")), None),
            await panel.Provider.TerminateAccountAsync(new(panel.Server, gone), None),
        ];

        // Every repeat must be AlreadyDone, not Done and not a refusal.
        Assert.All(again, result => Assert.Equal(PanelActionResult.AlreadyDone(), result));
    }

    [Theory]
    [InlineData("3c1e7a52-9b4d-4e8f-a0c6-1d2b3e4f5a6b")]
    [InlineData("not-a-reference")]
    public async Task Unknown_references_are_not_found_and_already_terminated(string reference)
    {
        await using var panel = await TestPanel.StartAsync();
        // One reference is a well-formed id that no customer has, and the other cannot be parsed;
        // both must be treated alike.
        var service = TestPanel.Service(reference);

        Assert.Equal(PanelActionResult.NotFound(), await panel.Provider.SuspendAccountAsync(new(panel.Server, service), None));
        Assert.Equal(PanelUsageResult.NotFound(), await panel.Provider.GetUsageAsync(new(panel.Server, service), None));
        // Terminating an account that does not exist counts as already done, while suspend and
        // usage report it as not found.
        Assert.Equal(PanelActionResult.AlreadyDone(), await panel.Provider.TerminateAccountAsync(new(panel.Server, service), None));
    }

    [Fact]
    public async Task Unknown_plans_and_blank_passwords_are_refused()
    {
        await using var panel = await TestPanel.StartAsync();
        var service = TestPanel.Service(await panel.CreatedAsync("alice"));

        Assert.Equal(
            PanelActionResult.Refused(PanelRefusalReason.UnknownEntity),
            await panel.Provider.ChangePackageAsync(new(panel.Server, service, TestPanel.Package("Gold")), None));
        // A tab is whitespace, so this password counts as blank.
        Assert.Equal(
            PanelActionResult.Refused(PanelRefusalReason.InvalidPassword),
            await panel.Provider.ChangePasswordAsync(new(panel.Server, service, "\t"), None));
    }
}
