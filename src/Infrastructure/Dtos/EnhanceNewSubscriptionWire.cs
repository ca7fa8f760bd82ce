/*
 * Carries a single integer plan id as JSON under "PlanId".
 */
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Dtos;

internal sealed record EnhanceNewSubscriptionWire(
    [property: JsonPropertyName("PlanId")] int PlanId);
