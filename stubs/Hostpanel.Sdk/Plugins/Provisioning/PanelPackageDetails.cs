// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>A package: its name and its limits, null where none is known.</summary>
public sealed record PanelPackageDetails(
    string Name,
    long? DiskLimitBytes,
    long? BandwidthLimitBytes,
    int? MaxWebsites,
    int? MaxEmailAccounts,
    int? MaxDatabases,
    int? MaxFtpAccounts);
