using System;

namespace Renrelia.Hostpanel.Plugins.Enhance.Domain;

/// <summary>
/// A customer on the platform — what the panel calls an account.
/// </summary>
public sealed record EnhanceCustomer(
    Guid Id,
    string Name,
    bool IsSuspended,
    Guid? OwnerId,
    Guid? OwnerLoginId);
