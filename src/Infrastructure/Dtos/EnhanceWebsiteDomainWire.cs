using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Dtos;

/// <summary>
/// The <c>domain</c> relation of a website, as the control plane expands it.
/// </summary>
internal sealed record EnhanceWebsiteDomainWire
{
    /// <summary>
    /// Required, so an expanded domain without this member fails deserialisation.
    /// </summary>
    public required string Domain { get; init; }
}
