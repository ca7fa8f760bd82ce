namespace Renrelia.Hostpanel.Plugins.Enhance.Domain;

/// <summary>
/// A login to create. Enhance asks for a display name as well as the address and password the login signs in with.
/// </summary>
/// <param name="Email">The address the login signs in with.</param>
/// <param name="DisplayName">The name the panel shows for it.</param>
/// <param name="Password">The password to create it with.</param>
public sealed record EnhanceNewLogin(string Email, string DisplayName, string Password)
{
    /// <summary>
    /// Shows everything but the password, so that nothing logs a credential by accident.
    /// </summary>
    private bool PrintMembers(System.Text.StringBuilder builder)
    {
        // Fields follow the record's declared order, and the password is always written as
        // asterisks so no credential reaches a log.
        builder.Append("Email = ").Append(Email);
        builder.Append(", DisplayName = ").Append(DisplayName);
        builder.Append(", Password = ").Append("***");

        // Returning true tells the record's ToString that members were written.
        return true;
    }
}
