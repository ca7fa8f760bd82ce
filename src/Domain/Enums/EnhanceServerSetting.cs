namespace Renrelia.Hostpanel.Plugins.Enhance.Domain.Enums;

/// <summary>
/// The per-server settings, named once.
/// </summary>
public enum EnhanceServerSetting
{
    /// <summary>Bearer API token the server mints.</summary>
    Token = 1,

    /// <summary>Organisation id the account resides in.</summary>
    Organisation = 2,

    /// <summary>Server's IP address or hostname.</summary>
    Address = 3,

    /// <summary>The token is not configured.</summary>
    TokenMissing = 4
}
