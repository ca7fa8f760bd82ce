/*
 * Carries a new password as JSON, with the record's ToString showing only a constant mask.
 */
using System.Text;
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Dtos;

internal sealed record EnhanceNewPasswordWire(
    [property: JsonPropertyName("NewPassword")] string NewPassword)
{
    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append("NewPassword = ").Append("***");
        // Returning true makes the generated ToString add a space before the closing brace.
        return true;
    }
}
