using Hostpanel.Sdk.Plugins.Provisioning;

namespace Host;

/// <summary>
/// The host's transport: every client it hands out shares one connection pool, so a client the plug-in
/// disposes after its call leaves the pool open.
/// </summary>
public sealed class HostTransport : IPanelTransport
{
    private readonly SocketsHttpHandler _handler = new() { AllowAutoRedirect = false };

    /// <inheritdoc />
    public HttpClient CreateClient(PanelServerConnection server) => new(_handler, disposeHandler: false);
}
