// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.
namespace Hostpanel.Sdk.Plugins.Enums;

/// <summary>The level an account is provisioned at.</summary>
public enum PanelAccountLevel
{
    Customer,
    Reseller,
}
