/*
 * Judges a proposed username and domain separately, choosing rules by context.Use:
 * provisioning-panel names must pass the platform's username and domain validators, while
 * client-panel site names need only be sendable text within the platform's length limits.
 */
using System;
using global::Hostpanel.Sdk.Plugins.Enums;
using global::Hostpanel.Sdk.Plugins.Provisioning;

namespace Renrelia.Hostpanel.Plugins.Enhance.Domain;

/// <summary>
/// Checks the username and domain an account would take against this platform's rules.
/// </summary>
public static class EnhanceAccountNames
{
    /// <summary>
    /// A null username or domain counts as passing, and any Use value outside the two handled cases
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    public static PanelAccountNamesCheck Check(PanelAccountNamesContext context) =>
        context.Use switch
        {
            PanelAccountNameUse.ProvisioningPanel => new PanelAccountNamesCheck(
                Username: context.Username is null || EnhanceUsernames.IsValid(context.Username),
                Domain: context.DomainName is null || EnhanceDomains.IsValid(context.DomainName)),
            PanelAccountNameUse.ClientPanelSite => new PanelAccountNamesCheck(
                Username: context.Username is null
                    || EnhanceText.IsSendable(context.Username, EnhanceLimits.UsernameMaxLength),
                Domain: context.DomainName is null
                    || EnhanceText.IsSendable(context.DomainName, EnhanceLimits.DomainMaxLength)),
            _ => throw new ArgumentOutOfRangeException(
                nameof(context), context.Use, "Unknown account name use."),
        };
}
