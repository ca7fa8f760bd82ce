using Renrelia.Hostpanel.Plugins.Enhance.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.Enhance.Domain.Exceptions;

/// <summary>
/// Raised when a panel's reply cannot be given a meaning — a body that is not <c>JSON</c>, or one missing what the answer has to carry.
/// </summary>
public sealed class EnhanceProtocolException : Exception
{
    /// <summary>
    /// Initialises a new <see cref="EnhanceProtocolException" />.
    /// </summary>
    /// <param name="kind">The known problem this is an instance of.</param>
    /// <param name="message">The explanation.</param>
    public EnhanceProtocolException(EnhanceFailureKind kind, string message)
        : base(message) =>
        Kind = kind;

    /// <summary>
    /// Gets the known problem this reply is an instance of.
    /// </summary>
    public EnhanceFailureKind Kind { get; }
}
