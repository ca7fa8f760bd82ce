/*
 * Carries one member id as JSON under "MemberId".
 */
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Dtos;

internal sealed record EnhanceOwnerWire(
    [property: JsonPropertyName("MemberId")] Guid MemberId);
