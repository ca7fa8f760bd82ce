namespace Renrelia.Hostpanel.Plugins.Enhance.Domain.Exceptions;

/// <summary>
/// Raised when Enhance refuses the credentials.
/// </summary>
public sealed class EnhanceAccessRejectedException : Exception
{
    /// <summary>
    /// Initialises a new <see cref="EnhanceAccessRejectedException" />.
    /// </summary>
    /// <param name="message">The explanation.</param>
    public EnhanceAccessRejectedException(string message)
        : base(message)
    {
    }
}
