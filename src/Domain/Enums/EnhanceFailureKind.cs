namespace Renrelia.Hostpanel.Plugins.Enhance.Domain.Enums;

/// <summary>
/// What stopped a verb from producing an answer, distinct from a refusal the
/// server itself replied with.
/// </summary>
public enum EnhanceFailureKind
{
    /// <summary>
    /// The call never reached the server (DNS, refused, reset), OR started a reply
    /// and lost it — a connection that drops mid-headers surfaces at SendAsync
    /// exactly like one that was refused, so the two cannot be told apart.
    /// </summary>
    TransportFailed = 1,

    /// <summary>Refused on the deadline the client enforces.</summary>
    TimedOut = 2,

    /// <summary>
    /// The reply came from a host other than the configured one.
    /// </summary>
    UnexpectedHost = 3,

    /// <summary>
    /// The body exceeded the reply cap; the bytes read so far are discarded.
    /// </summary>
    TooLarge = 4,

    /// <summary>
    /// A status the endpoint does not document. Deliberately a DISTINCT kind from
    /// <see cref="TransportFailed"/>: "could not talk to the server" and "talked, and
    /// the server gave a status we do not expect" need different next actions.
    /// </summary>
    UnexpectedStatus = 5,

    /// <summary>
    /// A body that cannot be what the endpoint returns, or an answer that is not
    /// readable from a status the endpoint DOES document. Kept apart from
    /// <see cref="TransportFailed"/> because the reply DID arrive, and from
    /// <see cref="UnexpectedStatus"/> because the ANSWER is broken, not the status.
    /// </summary>
    MalformedAnswer = 6,

    /// <summary>
    /// A rollback that could not complete — an operation failed AND its
    /// compensation failed as well, so records can disagree with the panel.
    /// </summary>
    RollbackFailed = 8
}
