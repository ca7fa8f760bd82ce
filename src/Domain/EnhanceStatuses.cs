using System.Net;

namespace Renrelia.Hostpanel.Plugins.Enhance.Domain;

/// <summary>
/// Classifies Enhance's answers by their HTTP status.
/// </summary>
public static class EnhanceStatuses
{
    /// <summary>
    /// Whether an answer is any of the successes.
    /// </summary>
    /// <param name="status">The answer to test.</param>
    /// <returns><see langword="true" /> for a two-hundred-and-something.</returns>
    public static bool Succeeded(HttpStatusCode status) => status is >= HttpStatusCode.OK and < HttpStatusCode.MultipleChoices;
}
