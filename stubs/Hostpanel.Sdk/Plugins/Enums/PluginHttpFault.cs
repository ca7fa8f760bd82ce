// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.
namespace Hostpanel.Sdk.Plugins.Enums;

/// <summary>What kept a plug-in's HTTP call from an answer.</summary>
public enum PluginHttpFault
{
    TransportFailure,
    TimedOut,
    TooLarge,
    UnexpectedHost,
}
