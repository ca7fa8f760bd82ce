/*
 * Maps a plan's JSON to a required integer id and a required name.
 */
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Dtos;

internal sealed record EnhancePlanWire
{
    /// <summary>
    /// Unlike the org's Guid id, a plan's id is an int.
    /// </summary>
    [JsonPropertyName("Id")]
    public required int Id { get; init; }

    [JsonPropertyName("Name")]
    public required string Name { get; init; }
}
