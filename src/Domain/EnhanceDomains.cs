using System;

namespace Renrelia.Hostpanel.Plugins.Enhance.Domain;

/// <summary>
/// Defines what a valid domain (FQDN) is for account creation, and checks a value
/// against that definition.
/// </summary>
public static class EnhanceDomains
{
    private const char LabelSeparator = '.';

    public static bool IsValid(string domain)
    {
        // Without a dot, single-label names such as "localhost" fail; 253 is the DNS name limit.
        if (string.IsNullOrEmpty(domain) || domain.Length > EnhanceLimits.DomainMaxLength
            || !domain.Contains(LabelSeparator))
            return false;

        // A leading, trailing or doubled dot yields an empty label, so "example.com." fails.
        var labels = domain.Split(LabelSeparator);
        foreach (string label in labels)
        {
            if (!IsValidLabel(label))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Whether <paramref name="label" /> is 1..63 ASCII letters, digits, or hyphens,
    /// neither starting nor ending with a hyphen.
    /// </summary>
    private static bool IsValidLabel(string label)
    {
        if (label.Length is > EnhanceLimits.DomainLabelMaxLength or 0)
            return false;
        if (label[0] == '-' || label[^1] == '-')
            return false;

        foreach (char c in label)
        {
            // Non-ASCII letters are rejected, so internationalised names pass only in their xn--
            // form.
            if (!(c is >= 'A' and <= 'Z'
                or >= 'a' and <= 'z'
                or >= '0' and <= '9'
                or '-'))
                return false;
        }

        return true;
    }
}
