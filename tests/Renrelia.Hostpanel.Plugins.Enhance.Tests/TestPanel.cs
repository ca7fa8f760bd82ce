using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Host;
using Hostpanel.Sdk.Plugins.Provisioning;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging.Abstractions;
using Renrelia.Hostpanel.Plugins.Enhance.Application;

namespace Renrelia.Hostpanel.Plugins.Enhance.Tests;

/// <summary>
/// A fresh panel stand-in on a free loopback port, and the provider created over it as the example host
/// creates it, from the host's settings pointed at that port. The panel is also read directly, to see what a
/// job left on it.
/// </summary>
internal sealed class TestPanel : IAsyncDisposable
{
    private readonly WebApplication _app;
    private readonly HttpClient _http;

    private TestPanel(WebApplication app, int port, IEnumerable<KeyValuePair<string, string?>> hostSettings)
    {
        _app = app;
        Port = port;
        var settings = new ConfigurationBuilder()
            .SetBasePath(AppContext.BaseDirectory)
            .AddJsonFile("hostsettings.json")
            .AddInMemoryCollection([new("Server:Port", $"{port}")])
            .AddInMemoryCollection(hostSettings)
            .Build();
        Server = HostServer.From(settings);
        Provider = new EnhanceProvisioningProvider(
            settings, NullLogger<EnhanceProvisioningProvider>.Instance, new HostTransport());
        _http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}/api/") };
        _http.DefaultRequestHeaders.Authorization = new("Bearer", Server.ApiToken);
    }

    public int Port { get; }

    public PanelServerConnection Server { get; }

    public EnhanceProvisioningProvider Provider { get; }

    public static async Task<TestPanel> StartAsync(
        IEnumerable<KeyValuePair<string, string?>>? hostSettings = null,
        params string[] panelArgs)
    {
        var app = EnhancePanel.Program.Build(
            ["--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=None", .. panelArgs]);
        await app.StartAsync();
        return new TestPanel(app, new Uri(app.Urls.Single()).Port, hostSettings ?? []);
    }

    public static PanelPackageDetails Package(string name) => new(name, null, null, null, null, null, null);

    public static PanelService Service(string reference) => new("test-service", reference);

    public Task<PanelCreateResult> CreateAsync(string username, string? domain = null, string package = "Starter") =>
        Provider.CreateAccountAsync(
            new PanelCreateAccountContext(Server, new("test-service", null),
                new PanelClient($"{username}@example.com", null), Package(package),
                username, domain ?? $"{username}.example.com", "S3cret!pw"),
            CancellationToken.None);

    /// <summary>Creates an account and hands back its reference.</summary>
    public async Task<string> CreatedAsync(string username) => (await CreateAsync(username)).RemoteId!;

    /// <summary>Reads a route of the panel's API, or null where it answers 404.</summary>
    public async Task<JsonElement?> ReadAsync(string route)
    {
        using var response = await _http.GetAsync(route);
        if (response.StatusCode == HttpStatusCode.NotFound)
        {
            return null;
        }

        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<JsonElement>();
    }

    /// <summary>The items of a listing of the panel's API.</summary>
    public async Task<List<JsonElement>> ItemsAsync(string route) =>
        [.. (await ReadAsync(route))!.Value.GetProperty("items").EnumerateArray()];

    public async Task PostAsync(string route, object body) =>
        (await _http.PostAsJsonAsync(route, body)).EnsureSuccessStatusCode();

    public async ValueTask DisposeAsync()
    {
        _http.Dispose();
        await _app.DisposeAsync();
    }
}
