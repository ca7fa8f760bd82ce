/*
 * Carries a login id and a list of role names as JSON under fixed property names.
 */
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Dtos;

internal sealed record EnhanceNewMemberWire(
    [property: JsonPropertyName("LoginId")] Guid LoginId,
    [property: JsonPropertyName("Roles")] IReadOnlyList<string> Roles);
