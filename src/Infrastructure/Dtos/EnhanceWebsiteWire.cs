using System;
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Dtos;

/// <summary>
/// A website on a subscription, as the control plane reports it.
/// </summary>
internal sealed record EnhanceWebsiteWire
{
    public required Guid Id { get; init; }

    /// <summary>
    /// A required object, so the payload must carry the expanded domain relation or deserialisation
    /// fails.
    /// </summary>
    public required EnhanceWebsiteDomainWire Domain { get; init; }

    public required string Status { get; init; }
}
