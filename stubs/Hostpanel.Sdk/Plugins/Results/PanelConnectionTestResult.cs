// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.
using Hostpanel.Sdk.Plugins.Enums;

namespace Hostpanel.Sdk.Plugins.Results;

/// <summary>How a connection test ended, with the panel's version and customer count when connected.</summary>
public sealed record PanelConnectionTestResult(
    PanelConnectionOutcome Outcome,
    string? Version = null,
    int? CustomerCount = null)
{
    /// <summary>The panel answered.</summary>
    public static PanelConnectionTestResult Connected(string? version, int customerCount) =>
        new(PanelConnectionOutcome.Connected, version, customerCount);

    /// <summary>The panel could not be used.</summary>
    public static PanelConnectionTestResult Failed(PanelConnectionOutcome outcome) => new(outcome);
}
