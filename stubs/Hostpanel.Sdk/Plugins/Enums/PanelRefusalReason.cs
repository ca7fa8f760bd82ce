// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.
namespace Hostpanel.Sdk.Plugins.Enums;

/// <summary>Why a panel job was refused.</summary>
public enum PanelRefusalReason
{
    AccountLevelNotSupported,
    DomainUnavailable,
    FixConfiguration,
    FixDomain,
    FixPlan,
    InvalidPassword,
    NoAction,
    NotAvailable,
    PackageNotFound,
    PackageUnavailable,
    PasswordRejected,
    RetryDifferentParameters,
    UnknownEntity,
    UsernameUnavailable,
    ValidationFailed,
}
