// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.
namespace Hostpanel.Sdk.Plugins.Enums;

/// <summary>How a connection test ended.</summary>
public enum PanelConnectionOutcome
{
    Connected,
    Unreachable,
    CredentialsMissing,
    CredentialsRejected,
    InvalidConfiguration,
}
