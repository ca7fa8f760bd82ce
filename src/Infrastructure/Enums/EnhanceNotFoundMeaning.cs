namespace Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Enums;

/// <summary>
/// What a 404 MEANS — because Enhance REUSES the status for different things
/// ("does not exist" on a resource vs. an unknown organisation), and a single
/// status→text map would misname one of them.
/// </summary>
public enum EnhanceNotFoundMeaning
{
    /// <summary>The addressed resource is gone (subscriptions, bandwidth, customer read).</summary>
    Resource = 1,

    /// <summary>The ORGANISATION was not found.</summary>
    Organisation = 2
}
