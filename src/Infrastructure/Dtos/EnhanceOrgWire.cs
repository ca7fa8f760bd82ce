/*
 * Maps an org's JSON, where Id, Name and Status are required members.
 */
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Dtos;

internal sealed record EnhanceOrgWire
{
    [JsonPropertyName("Id")]
    public required Guid Id { get; init; }

    [JsonPropertyName("Name")]
    public required string Name { get; init; }

    [JsonPropertyName("Status")]
    public required string Status { get; init; }

    /// <summary>
    /// These three ids are nullable and stay null when the JSON omits them or sends null.
    /// </summary>
    [JsonPropertyName("SuspendedBy")]
    public Guid? SuspendedBy { get; init; }

    [JsonPropertyName("OwnerId")]
    public Guid? OwnerId { get; init; }

    [JsonPropertyName("OwnerLoginId")]
    public Guid? OwnerLoginId { get; init; }
}
