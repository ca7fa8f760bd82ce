namespace Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Configuration;

/// <summary>
/// The wire vocabulary, named once: the status values, the role names and the
/// <c>resource</c> values are the API's literals. A constant, never a
/// configurable value: it is protocol, not taste.
/// </summary>
internal static class EnhanceWireNames
{
    /// <summary>
    /// These status values must keep the server's exact lowercase spelling. They are protocol
    /// literals, not display text, so changing one changes what is sent or matched on the wire.
    /// </summary>
    public const string StatusActive = "active";

    public const string StatusSuspended = "suspended";

    public const string StatusDisabled = "disabled";

    /// <summary>
    /// The state the server reports once a customer's delete has completed.
    /// </summary>
    public const string StatusDeleted = "deleted";

    /// <summary>
    /// The platform superadmin's role.
    /// </summary>
    public const string RoleSuperAdmin = "SuperAdmin";

    /// <summary>
    /// Disk usage; with <see cref="ResourceTransfer"/> one of the two resource values.
    /// </summary>
    public const string ResourceDiskSpace = "diskspace";

    /// <summary>
    /// Bandwidth usage.
    /// </summary>
    public const string ResourceTransfer = "transfer";
}
