using Hostpanel.Sdk.Plugins.Provisioning;
using Microsoft.Extensions.Configuration;

namespace Host;

/// <summary>Reads the panel server's connection from the host's settings, section Server.</summary>
public static class HostServer
{
    /// <summary>The connection the settings describe.</summary>
    public static PanelServerConnection From(IConfiguration settings)
    {
        var server = settings.GetSection("Server");
        return new PanelServerConnection(
            ServerId: server["Id"] ?? "example",
            Hostname: server["Hostname"] ?? "",
            PublicHostname: server["PublicHostname"],
            IpAddress: server["IpAddress"],
            Port: server.GetValue<int?>("Port"),
            UseSsl: server.GetValue<bool>("UseSsl"),
            ApiToken: server["ApiToken"] ?? "",
            AccountId: server["AccountId"]);
    }
}
