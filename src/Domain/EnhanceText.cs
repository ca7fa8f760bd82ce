namespace Renrelia.Hostpanel.Plugins.Enhance.Domain;

/// <summary>
/// Decides whether a string may be sent to an Enhance panel.
/// </summary>
public static class EnhanceText
{
    /// <summary>
    /// The noncharacter U+FFFE, which Unicode reserves and is refused.
    /// </summary>
    private const char NonCharacterFffe = '\uFFFE';

    /// <summary>
    /// The noncharacter U+FFFF, which Unicode reserves and is refused.
    /// </summary>
    private const char NonCharacterFfff = '\uFFFF';

    /// <summary>
    /// Decides whether a string may be sent to an Enhance panel: not blank, not too long, and free of control characters, lone surrogates and noncharacters.
    /// </summary>
    /// <param name="value">The string to check, which may be missing.</param>
    /// <param name="maxLength">The most UTF-16 units it may be.</param>
    /// <returns><see langword="true" /> when it may be sent.</returns>
    public static bool IsSendable([System.Diagnostics.CodeAnalysis.NotNullWhen(true)] string? value, int maxLength)
    {
        // maxLength counts UTF-16 units, so a character outside the basic plane, written as a
        // pair, uses two of them.
        if (string.IsNullOrWhiteSpace(value) || value.Length > maxLength)
        {
            return false;
        }

        for (var index = 0; index < value.Length; index++)
        {
            // At the last index this is false, so a trailing high surrogate falls through and is
            // refused below.
            if (char.IsSurrogatePair(value, index))
            {
                // A pair is skipped whole; a surrogate that stands alone is refused below.
                index++;
                continue;
            }

            var character = value[index];

            // Tabs and line breaks count as control characters, so they are refused even inside
            // otherwise valid text.
            if (char.IsControl(character) || char.IsSurrogate(character) || character is NonCharacterFffe or NonCharacterFfff)
            {
                return false;
            }
        }

        return true;
    }
}
