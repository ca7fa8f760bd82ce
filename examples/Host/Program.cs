// The example host: it does Hostpanel's part and no more. It creates EnhanceProvisioningProvider as the host
// would and runs the one job named by its first argument, with that job's inputs as the next arguments,
// against the panel server its settings name (hostsettings.json, then the environment, then --Key=value
// arguments), and prints the result the provider returns.
using System.Text.Json;
using System.Text.Json.Serialization;
using Host;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Provisioning;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Renrelia.Hostpanel.Plugins.Enhance.Application;

// Splits the arguments into positional inputs, led by the job name, and settings, then builds
// configuration and console logging from them and gives the provider requests made from the
// configured server and the inputs. An unknown or absent job name gives null, which prints the job
// list and exits with 2. Any other result goes to standard output as indented JSON and exits with
// 0. Anything not starting with -- counts as an input, so a setting must be written as
// --Key=value: in the form --Key value, the value would be read as an input.
var inputs = args.Where(arg => !arg.StartsWith("--", StringComparison.Ordinal)).ToArray();
// Later sources win, so a command-line setting overrides the environment, which overrides
// hostsettings.json. The file is not marked optional, so the run fails here if it is missing.
var settings = new ConfigurationBuilder()
    .SetBasePath(AppContext.BaseDirectory)
    .AddJsonFile("hostsettings.json")
    .AddEnvironmentVariables()
    .AddCommandLine(args.Except(inputs).ToArray())
    .Build();
// With the threshold at Trace, every log line goes to standard error, which leaves standard output
// for the JSON result alone.
using var logging = LoggerFactory.Create(builder => builder
    .AddConfiguration(settings.GetSection("Logging"))
    .AddConsole(options => options.LogToStandardErrorThreshold = LogLevel.Trace));

var provider = new EnhanceProvisioningProvider(
    settings, logging.CreateLogger<EnhanceProvisioningProvider>(), new HostTransport());
var server = HostServer.From(settings);
var ct = CancellationToken.None;

object? result = inputs.FirstOrDefault() switch
{
    "test-connection" => await provider.TestConnectionAsync(new(server), ct),
    "list-packages" => await provider.ListPackagesAsync(new(server), ct),
    "check-names" => await provider.CheckAccountNamesAsync(
        new(Enum.Parse<PanelAccountNameUse>(Input(1), ignoreCase: true), Input(2), Input(3)), ct),
    "create-account" => await provider.CreateAccountAsync(
        new(server, new PanelService("example-service", null), new PanelClient(Input(3), Optional(6)),
            Package(Input(5)), Username: Input(1), DomainName: Input(2), Password: Input(4), Level(7)), ct),
    "list-accounts" => await provider.ListAccountsAsync(new(server, Optional(1), Level(2)), ct),
    "suspend" => await provider.SuspendAccountAsync(new(server, Service()), ct),
    "unsuspend" => await provider.UnsuspendAccountAsync(new(server, Service()), ct),
    "change-package" => await provider.ChangePackageAsync(new(server, Service(), Package(Input(2))), ct),
    "change-password" => await provider.ChangePasswordAsync(new(server, Service(), Input(2)), ct),
    "sso" => await provider.CreateSsoLinkAsync(new(server, Service()), ct),
    "usage" => await provider.GetUsageAsync(new(server, Service()), ct),
    "login-details" => await provider.GetLoginDetailsAsync(new(server, Service()), ct),
    "terminate" => await provider.TerminateAccountAsync(new(server, Service()), ct),
    _ => null,
};

if (result is null)
{
    Console.Error.WriteLine(
        "jobs: test-connection | list-packages | check-names <use> <username> <domain> | create-account <username> " +
        "<domain> <email> <password> <package> [holder name] [level] | list-accounts [cursor] [level] | " +
        "suspend|unsuspend|sso|usage|login-details|terminate <ref> | change-package <ref> <package> | " +
        "change-password <ref> <password>; settings as --Server:Key=value");
    return 2;
}

// JsonStringEnumConverter writes enum values by name rather than by number.
Console.WriteLine(JsonSerializer.Serialize(result, result.GetType(), new JsonSerializerOptions
{
    WriteIndented = true,
    Converters = { new JsonStringEnumConverter() },
}));
return 0;

// This is only reached once a job has matched, so inputs[0] always exists and is the job name.
string Input(int index) => index < inputs.Length
    ? inputs[index]
    : throw new ArgumentException($"{inputs[0]} needs input {index}; run with no job to see each job's inputs.");

string? Optional(int index) => index < inputs.Length ? inputs[index] : null;

// A level is matched case-insensitively, and a word that is not a PanelAccountLevel makes
// Enum.Parse throw.
PanelAccountLevel? Level(int index) =>
    Optional(index) is { } level ? Enum.Parse<PanelAccountLevel>(level, ignoreCase: true) : null;

PanelService Service() => new("example-service", Input(1));

PanelPackageDetails Package(string name) => new(name, null, null, null, null, null, null);
