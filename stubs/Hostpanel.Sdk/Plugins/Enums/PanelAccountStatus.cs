// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.
namespace Hostpanel.Sdk.Plugins.Enums;

/// <summary>The state of an account on a panel.</summary>
public enum PanelAccountStatus
{
    Active,
    Suspended,
}
