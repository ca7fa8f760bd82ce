// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.
using Hostpanel.Sdk.Plugins.Enums;

namespace Hostpanel.Sdk.Plugins.Http;

/// <summary>
/// Sends a plug-in's HTTP calls with bounded waits and bounded answers, measuring time on the given clock.
/// </summary>
public sealed class PluginHttp(TimeProvider time)
{
    /// <summary>
    /// Sends the request and returns once the headers are in. The caller's own cancellation stays an
    /// <see cref="OperationCanceledException" />.
    /// </summary>
    public async Task<HttpResponseMessage> SendAsync(
        HttpClient client,
        HttpRequestMessage request,
        TimeSpan headersTimeout,
        CancellationToken ct)
    {
        using var timeout = new CancellationTokenSource(headersTimeout, time);
        using var linked = CancellationTokenSource.CreateLinkedTokenSource(ct, timeout.Token);
        try
        {
            return await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, linked.Token);
        }
        catch (OperationCanceledException exception) when (!ct.IsCancellationRequested)
        {
            throw new PluginHttpException(PluginHttpFault.TimedOut, "The headers did not arrive in time.", exception);
        }
        catch (HttpRequestException exception)
        {
            throw new PluginHttpException(PluginHttpFault.TransportFailure, exception.Message, exception);
        }
    }

    /// <summary>
    /// Throws unless the request the response finally answered has the scheme, host and port of
    /// <paramref name="panelAddress" />.
    /// </summary>
    public static void EnsureFinalHost(HttpResponseMessage response, Uri panelAddress)
    {
        var final = response.RequestMessage?.RequestUri;
        if (final is null || Uri.Compare(final, panelAddress, UriComponents.SchemeAndServer,
                UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) != 0)
        {
            throw new PluginHttpException(PluginHttpFault.UnexpectedHost, "The answer came from another address.");
        }
    }

    /// <summary>
    /// Reads the body within <paramref name="timeout" />, never more than <paramref name="maxBytes" />.
    /// </summary>
    public async Task<byte[]> ReadBoundedAsync(
        HttpResponseMessage response,
        int maxBytes,
        TimeSpan timeout,
        CancellationToken ct)
    {
        if (response.Content.Headers.ContentLength > maxBytes)
        {
            throw TooLarge();
        }

        using var deadline = new CancellationTokenSource(timeout, time);
        using var linked = CancellationTokenSource.CreateLinkedTokenSource(ct, deadline.Token);
        try
        {
            await using var stream = await response.Content.ReadAsStreamAsync(linked.Token);
            using var body = new MemoryStream();
            var chunk = new byte[81920];
            int read;
            while ((read = await stream.ReadAsync(chunk, linked.Token)) > 0)
            {
                if (body.Length + read > maxBytes)
                {
                    throw TooLarge();
                }

                body.Write(chunk, 0, read);
            }

            return body.ToArray();
        }
        catch (OperationCanceledException exception) when (!ct.IsCancellationRequested)
        {
            throw new PluginHttpException(PluginHttpFault.TimedOut, "The body did not arrive in time.", exception);
        }
        catch (Exception exception) when (exception is HttpRequestException or IOException)
        {
            throw new PluginHttpException(PluginHttpFault.TransportFailure, exception.Message, exception);
        }
    }

    private static PluginHttpException TooLarge() =>
        new(PluginHttpFault.TooLarge, "The answer is larger than allowed.");
}
