// Part of the stand-in for an Enhance control panel.
namespace EnhancePanel;

/// <summary>
/// What the stand-in panel is set up with: the token it takes, the organisation the plug-in is configured
/// with, the version it reports and the plans it offers.
/// </summary>
public sealed record PanelSettings
{
    public string Token { get; init; } = "";

    public Guid OrganisationId { get; init; }

    public string Version { get; init; } = "";

    public List<PlanSettings> Plans { get; init; } = [];
}

/// <summary>A plan: its name and its limits in megabytes.</summary>
public sealed record PlanSettings
{
    public string Name { get; init; } = "";

    public long DiskMegabytes { get; init; }

    public long TransferMegabytes { get; init; }
}
