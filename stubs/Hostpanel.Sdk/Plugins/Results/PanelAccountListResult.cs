// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Provisioning;

namespace Hostpanel.Sdk.Plugins.Results;

/// <summary>A page of accounts with the cursor of the next, or why none was read.</summary>
public sealed record PanelAccountListResult(
    PanelResultKind Kind,
    IReadOnlyList<PanelAccount> Accounts,
    string? NextCursor = null,
    PanelRefusalReason? Reason = null)
{
    /// <summary>A page, and the cursor of the next one where there is one.</summary>
    public static PanelAccountListResult Page(IReadOnlyList<PanelAccount> accounts, string? nextCursor) =>
        new(PanelResultKind.Page, accounts, nextCursor);

    /// <summary>The listing was refused.</summary>
    public static PanelAccountListResult Refused(PanelRefusalReason reason) =>
        new(PanelResultKind.Refused, [], Reason: reason);
}
