namespace Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Dtos;
/// <summary>What a create hands back for a subscription—the one identifier in the whole family that is not a guid.</summary>
internal sealed record EnhanceCreatedIdWire
{
    /// <summary>Required key: an answer without the identifier must fail deserialization, never read as a created subscription.</summary>
    public required int Id { get; init; }
}
