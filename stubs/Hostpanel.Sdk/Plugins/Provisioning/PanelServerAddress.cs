// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>Builds a server's address from its saved connection.</summary>
public static class PanelServerAddress
{
    /// <summary>
    /// http or https by UseSsl, the hostname, and the port or else <paramref name="defaultPort" />, at "/";
    /// an ArgumentException where they make no address.
    /// </summary>
    public static Uri BaseUri(PanelServerConnection server, int defaultPort)
    {
        var port = server.Port ?? defaultPort;
        if (Uri.CheckHostName(server.Hostname) == UriHostNameType.Unknown)
        {
            throw new ArgumentException("The hostname makes no address.", nameof(server));
        }

        if (port is < 1 or > 65535)
        {
            throw new ArgumentOutOfRangeException(nameof(server), port, "The port makes no address.");
        }

        var scheme = server.UseSsl ? Uri.UriSchemeHttps : Uri.UriSchemeHttp;
        return new UriBuilder(scheme, server.Hostname, port, "/").Uri;
    }
}
