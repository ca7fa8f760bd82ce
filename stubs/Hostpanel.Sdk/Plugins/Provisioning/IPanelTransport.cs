// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>Hands out the HTTP client a plug-in talks to a server with; the host implements it.</summary>
public interface IPanelTransport
{
    /// <summary>A client for <paramref name="server" />.</summary>
    HttpClient CreateClient(PanelServerConnection server);
}
