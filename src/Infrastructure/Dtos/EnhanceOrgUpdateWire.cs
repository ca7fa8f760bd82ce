/*
 * Carries a single suspension flag as JSON under "IsSuspended".
 */
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Dtos;

internal sealed record EnhanceOrgUpdateWire(
    [property: JsonPropertyName("IsSuspended")] bool IsSuspended);
