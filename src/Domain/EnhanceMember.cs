namespace Renrelia.Hostpanel.Plugins.Enhance.Domain;

/// <summary>
/// A member in Enhance, which ties a login to the sites it may manage.
/// </summary>
/// <param name="Id">The member's Enhance id.</param>
/// <param name="LoginId">The login the member may act as.</param>
public sealed record EnhanceMember(Guid Id, Guid LoginId);
