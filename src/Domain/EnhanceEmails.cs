using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Renrelia.Hostpanel.Plugins.Enhance.Domain;

/// <summary>
/// Deciding whether a value is a valid email address for this platform.
/// </summary>
public static class EnhanceEmails
{
    private const char AtSign = '@';

    /// <summary>
    /// Whether <paramref name="email" /> is bounded, whitespace-free, and of the form
    /// <c>local@domain</c> with a valid domain.
    /// </summary>
    /// <remarks>
    /// The local part is only bounded in length; the domain is held to
    /// <see cref="EnhanceDomains.IsValid(string)" />.
    /// </remarks>
    public static bool IsValid([NotNullWhen(true)] string? email)
    {
        // Bounded, whitespace-free, and a single `@`.
        if (!EnhanceText.IsSendable(email, EnhanceLimits.EmailMaxLength)
            || email.Any(char.IsWhiteSpace))
            return false;
        int at = email.IndexOf(AtSign);
        if (at < 1 || at != email.LastIndexOf(AtSign) || at > EnhanceLimits.EmailLocalPartMaxLength)
            return false;

        // The domain must contain a dot, so "user@localhost" fails.
        string domain = email[(at + 1)..];
        return EnhanceDomains.IsValid(domain);
    }
}
