/*
 * Holds one page of items of any type together with a required total count.
 */
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Dtos;

internal sealed record EnhancePageWire<T>
{
    [JsonPropertyName("Items")]
    public required IReadOnlyList<T> Items { get; init; }

    [JsonPropertyName("Total")]
    public required int Total { get; init; }
}
