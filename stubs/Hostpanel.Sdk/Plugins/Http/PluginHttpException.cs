// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.
using Hostpanel.Sdk.Plugins.Enums;

namespace Hostpanel.Sdk.Plugins.Http;

/// <summary>
/// Raised by <see cref="PluginHttp" /> when a call got no usable answer.
/// </summary>
public sealed class PluginHttpException(PluginHttpFault fault, string message, Exception? inner = null)
    : Exception(message, inner)
{
    /// <summary>What went wrong.</summary>
    public PluginHttpFault Fault { get; } = fault;
}
