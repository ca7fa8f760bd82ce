namespace Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Dtos;
/// <summary>
/// Both keys are required. A member answer without loginId fails deserialization just like one
/// without id.
/// </summary>
internal sealed record EnhanceMemberWire
{
    /// <summary>Required key: a member without the identifier must fail deserialization, never reach a create as a nameless hand-off.</summary>
    public required Guid Id { get; init; }

    /// <summary>Owner and login are different objects with different grants, so a hand-off is never about the login alone.</summary>
    public required Guid LoginId { get; init; }
}
