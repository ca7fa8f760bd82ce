using System.Diagnostics.CodeAnalysis;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Provisioning;
using Renrelia.Hostpanel.Plugins.Enhance.Domain;

namespace Renrelia.Hostpanel.Plugins.Enhance.Application;

/// <summary>
/// Reads what a <c>create_account</c> hands over as the Enhance login it becomes, or the reason it could not
/// become one — a specific refusal where one fits, the generic <c>validation_failed</c> otherwise.
/// </summary>
internal static class EnhanceCreateInputs
{
    /// <summary>
    /// Refused rather than made over a value Enhance would reject or that cannot be sent.
    /// </summary>
    public static bool TryBuildLogin(PanelCreateAccountContext context, [NotNullWhen(true)] out EnhanceNewLogin? login, out PanelRefusalReason reason)
    {
        login = null;
        // The email and name checks leave this generic reason, because no specific refusal fits
        // them.
        reason = PanelRefusalReason.ValidationFailed;
        // The checks run in this order, and the first one that fails decides the reason. For
        // example, a bad username and a bad password give UsernameUnavailable.
        if (!EnhanceUsernames.IsValid(context.Username))
        {
            reason = PanelRefusalReason.UsernameUnavailable;
            return false;
        }
        if (!EnhanceDomains.IsValid(context.DomainName))
        {
            reason = PanelRefusalReason.DomainUnavailable;
            return false;
        }
        // Limits are 256 for the password and 128 for the package name and the holder's name.
        if (!EnhanceText.IsSendable(context.Password, EnhanceLimits.PasswordMaxLength))
        {
            reason = PanelRefusalReason.PasswordRejected;
            return false;
        }
        var email = context.Client.Email;
        if (!EnhanceEmails.IsValid(email))
        {
            return false;
        }
        if (!EnhanceText.IsSendable(context.Package.Name, EnhanceLimits.PlanNameMaxLength))
        {
            reason = PanelRefusalReason.PackageUnavailable;
            return false;
        }
        // The holder's name is optional, rides as the login's name, and defaults to its own address
        var name = context.Client.Name;
        // A blank name is not checked, because it is replaced by the address below.
        if (!string.IsNullOrWhiteSpace(name) && !EnhanceText.IsSendable(name, EnhanceLimits.DisplayNameMaxLength))
        {
            return false;
        }

        login = new EnhanceNewLogin(email, string.IsNullOrWhiteSpace(name) ? email : name, context.Password);
        return true;
    }
}
