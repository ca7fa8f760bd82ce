using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Dtos;

/// <summary>
/// The request body the control plane expects when moving a subscription onto another
/// plan.
/// </summary>
internal sealed record EnhanceSubscriptionUpdateWire(int PlanId);
