namespace Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Dtos;
/// <summary>
/// Both keys are required, so an answer missing either one fails deserialization instead of mapping
/// with a default value.
/// </summary>
internal sealed record EnhanceLoginWire
{
    /// <summary>
    /// Required key: an answer that lost its identifier must fail deserialization. Reading it as a login with no identity
    /// and then creating a link against the nameless login failed at the panel instead of saying what was wrong.
    /// </summary>
    public required Guid Id { get; init; }

    /// <summary>The address the link is reached through, and the name "no login" reports when there is none.</summary>
    public required string Email { get; init; }
}
