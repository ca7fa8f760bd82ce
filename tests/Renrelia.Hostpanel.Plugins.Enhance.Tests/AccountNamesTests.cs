using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Provisioning;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging.Abstractions;
using Renrelia.Hostpanel.Plugins.Enhance.Application;
using Xunit;

namespace Renrelia.Hostpanel.Plugins.Enhance.Tests;

/// <summary>
/// The check-account-names job, which needs no panel.
/// </summary>
public sealed class AccountNamesTests
{
    [Theory]
    [InlineData(PanelAccountNameUse.ProvisioningPanel, "alice_01", "example.com", true, true)]
    [InlineData(PanelAccountNameUse.ProvisioningPanel, "alice smith", "-bad-.example", false, false)]
    [InlineData(PanelAccountNameUse.ClientPanelSite, "alice smith", "localhost", true, true)]
    [InlineData(PanelAccountNameUse.ClientPanelSite, "alice\tsmith", "   ", false, false)]
    public async Task CheckAccountNames_judges_each_name_by_the_use(
        PanelAccountNameUse use, string username, string domain, bool usernameValid, bool domainValid)
    {
        var provider = new EnhanceProvisioningProvider(
            new ConfigurationBuilder().Build(),
            NullLogger<EnhanceProvisioningProvider>.Instance,
            transport: null!);

        var check = await provider.CheckAccountNamesAsync(
            new PanelAccountNamesContext(use, username, domain), CancellationToken.None);

        Assert.Equal(new PanelAccountNamesCheck(usernameValid, domainValid), check);
    }
}
