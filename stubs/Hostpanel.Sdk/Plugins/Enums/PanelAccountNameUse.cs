// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.
namespace Hostpanel.Sdk.Plugins.Enums;

/// <summary>What an account name is checked for.</summary>
public enum PanelAccountNameUse
{
    ProvisioningPanel,
    ClientPanelSite,
}
