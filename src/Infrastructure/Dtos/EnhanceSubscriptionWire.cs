using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Dtos;

/// <summary>
/// A subscription as the control plane reports it, with its current resource caps and
/// usage.
/// </summary>
internal sealed record EnhanceSubscriptionWire
{
    /// <summary>
    /// Every member is required, so deserialisation fails if the payload omits any of them.
    /// </summary>
    public required int Id { get; init; }

    public required string PlanName { get; init; }

    public required string Status { get; init; }

    public required IReadOnlyList<EnhanceResourceWire> Resources { get; init; }
}
