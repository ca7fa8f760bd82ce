namespace Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Dtos;
/// <summary>What a create hands back for a customer, a login, a member or a site—the identifier that then names the object.</summary>
internal sealed record EnhanceCreatedGuidWire
{
    /// <summary>Required key: an answer without the identifier must fail deserialization, never read as a created customer.</summary>
    public required Guid Id { get; init; }
}
