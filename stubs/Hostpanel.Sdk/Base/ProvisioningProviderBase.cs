// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Hostpanel.Sdk.Base;

/// <summary>
/// The base of every provisioning provider the host loads.
/// </summary>
public abstract class ProvisioningProviderBase
{
    /// <summary>Creates the provider under its plug-in id, with the host's configuration and logger.</summary>
    protected ProvisioningProviderBase(string pluginId, IConfiguration configuration, ILogger logger)
    {
        Logger = logger;
    }

    /// <summary>The logger the host handed in.</summary>
    protected ILogger Logger { get; }
}
