/*
 * Carries a domain and an integer subscription id as JSON under fixed property names.
 */
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Dtos;

internal sealed record EnhanceNewWebsiteWire(
    [property: JsonPropertyName("Domain")] string Domain,
    [property: JsonPropertyName("SubscriptionId")] int SubscriptionId);
