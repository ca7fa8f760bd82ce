using System.Net;

namespace Renrelia.Hostpanel.Plugins.Enhance.Domain;

/// <summary>
/// What Enhance replied: the status, and the body when the status promises one.
/// </summary>
/// <remarks>
/// It is the client that decides what a success is: the record holds the value it was given and nothing more, and <see cref="TryGetValue" /> reports whether a body is there.
/// </remarks>
public sealed class EnhanceReply<T>
{
    /// <summary>
    /// The body the status earns, when it earns one.
    /// </summary>
    private readonly T? _value;

    /// <summary>
    /// Whether the reply is a success.
    /// </summary>
    private readonly bool _succeeded;

    /// <summary>
    /// Initialises a new <see cref="EnhanceReply{T}" />.
    /// </summary>
    /// <param name="value">The body, or nothing.</param>
    /// <param name="succeeded">Whether the reply is a success.</param>
    /// <param name="status">How Enhance answered.</param>
    private EnhanceReply(T? value, bool succeeded, HttpStatusCode status)
    {
        _value = value;
        _succeeded = succeeded;
        // The status is stored as given, so a success may carry any status and a failure a
        // two-hundred.
        Status = status;
    }

    /// <summary>
    /// Gets how Enhance answered, kept apart from whether the reply succeeded.
    /// </summary>
    public HttpStatusCode Status { get; }

    /// <summary>
    /// Creates a reply that succeeded, and whose body the status promises.
    /// </summary>
    /// <param name="value">The body.</param>
    /// <param name="status">How Enhance answered.</param>
    /// <returns>A successful reply carrying <paramref name="value" />.</returns>
    public static EnhanceReply<T> Success(T value, HttpStatusCode status)
    {
        // A null body is refused, so only a failed reply can lack a value.
        ArgumentNullException.ThrowIfNull(value);

        return new EnhanceReply<T>(value, true, status);
    }

    /// <summary>
    /// Creates a reply that did not succeed.
    /// </summary>
    /// <param name="status">How Enhance answered.</param>
    /// <returns>A failed reply carrying no value.</returns>
    public static EnhanceReply<T> Failure(HttpStatusCode status) => new(default, false, status);

    /// <summary>
    /// Reports the body, which only a successful reply with one has.
    /// </summary>
    /// <param name="value">The body, or <see langword="null" />.</param>
    /// <returns><see langword="true" /> when the body is there.</returns>
    public bool TryGetValue([System.Diagnostics.CodeAnalysis.MaybeNullWhen(false)] out T value)
    {
        // Both tests are needed: a failure carries default, and testing _value also lets nullable
        // analysis treat value as set.
        if (_succeeded && _value is not null)
        {
            value = _value;

            return true;
        }

        // For a value type this is zero, not null, so callers go by the return value, never by
        // value itself.
        value = default;

        return false;
    }
}
