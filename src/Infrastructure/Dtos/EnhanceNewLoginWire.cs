/*
 * Carries email, name and password as JSON under fixed property names, while the record's ToString
 * output hides the password.
 */
using System.Text;
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Dtos;

internal sealed record EnhanceNewLoginWire(
    [property: JsonPropertyName("Email")] string Email,
    [property: JsonPropertyName("Name")] string Name,
    [property: JsonPropertyName("Password")] string Password)
{
    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append("Email = ").Append(Email);
        builder.Append(", Name = ").Append(Name);
        // Prints a constant mask instead of the value, so ToString never reveals the password or
        // its length.
        builder.Append(", Password = ").Append("***");
        return true;
    }
}
