// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.

namespace Hostpanel.Sdk.Plugins.Results;

/// <summary>A value a job read, or why it has none.</summary>
public sealed record ValueResult<T, TReason>(PanelResultKind Kind, T? Value = default, TReason? Reason = null)
    where TReason : struct, Enum
{
    /// <summary>The value was read.</summary>
    public static ValueResult<T, TReason> Done(T value) => new(PanelResultKind.Done, value);

    /// <summary>The account is not on the panel.</summary>
    public static ValueResult<T, TReason> NotFound() => new(PanelResultKind.NotFound);

    /// <summary>The read was refused.</summary>
    public static ValueResult<T, TReason> Refused(TReason reason) => new(PanelResultKind.Refused, Reason: reason);
}
