namespace Renrelia.Hostpanel.Plugins.Enhance.Domain;

/// <summary>
/// An Enhance login, the account that signs in.
/// </summary>
/// <param name="Id">The login's Enhance id.</param>
/// <param name="Email">The address the login signs in with.</param>
public sealed record EnhanceLogin(Guid Id, string Email);
