using Renrelia.Hostpanel.Plugins.Enhance.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.Enhance.Domain.Exceptions;

/// <summary>
/// Raised when an operator's saved value cannot be used to reach a panel.
/// </summary>
/// <remarks>
/// Naming the setting is what tells a server's own configuration apart from a panel failure, so the operator is told to correct one rather than to fix an installation that is faultless.
/// </remarks>
public sealed class EnhanceServerSettingException : Exception
{
    /// <summary>
    /// Initialises a new <see cref="EnhanceServerSettingException" />.
    /// </summary>
    /// <param name="setting">The setting that could not be used.</param>
    public EnhanceServerSettingException(EnhanceServerSetting setting)
        : base($"The saved server setting {setting} cannot be used to reach an Enhance panel.") =>
        Setting = setting;

    /// <summary>
    /// Gets the setting that could not be used.
    /// </summary>
    public EnhanceServerSetting Setting { get; }
}
