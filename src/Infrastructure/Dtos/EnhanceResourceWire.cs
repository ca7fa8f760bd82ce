using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Dtos;

/// <summary>
/// A resource entitlement as the control plane reports it.
/// </summary>
internal sealed record EnhanceResourceWire
{
    public required string Name { get; init; }

    /// <summary>
    /// May be absent or null in the payload, unlike the required Usage.
    /// </summary>
    public long? Total { get; init; }

    public required long Usage { get; init; }
}
