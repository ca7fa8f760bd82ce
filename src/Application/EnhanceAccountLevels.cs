using Hostpanel.Sdk.Plugins.Enums;

namespace Renrelia.Hostpanel.Plugins.Enhance.Application;

/// <summary>
/// Whether this module answers at a given account level.
/// </summary>
internal static class EnhanceAccountLevels
{
    /// <summary>
    /// Answered as a customer, which is the account the request authenticates as. No level given is the
    /// default and is served too.
    /// </summary>
    public static bool IsServed(PanelAccountLevel? level) =>
        level is null or PanelAccountLevel.Customer;
}
