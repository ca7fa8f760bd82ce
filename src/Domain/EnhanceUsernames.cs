namespace Renrelia.Hostpanel.Plugins.Enhance.Domain;

/// <summary>
/// Decides which usernames an Enhance panel will be asked about.
/// </summary>
public static class EnhanceUsernames
{
    /// <summary>
    /// Decides whether a username is one this plugin will use: up to 64 ASCII letters, digits, underscores, hyphens and dots.
    /// </summary>
    /// <param name="username">The username to check.</param>
    /// <returns><see langword="true" /> when the panel will take it.</returns>
    public static bool IsValid(string? username)
    {
        // Only ASCII passes below, so 64 characters is also 64 bytes.
        if (string.IsNullOrEmpty(username) || username.Length > EnhanceLimits.UsernameMaxLength)
        {
            return false;
        }

        foreach (var character in username)
        {
            // Explicit ranges, not char.IsLetterOrDigit, which would also let non-ASCII letters
            // and digits through.
            var fits = character is (>= '0' and <= '9') or (>= 'A' and <= 'Z') or (>= 'a' and <= 'z') or '_' or '-' or '.';

            if (!fits)
            {
                return false;
            }
        }

        return true;
    }
}
