namespace Renrelia.Hostpanel.Plugins.Enhance.Domain;

/// <summary>
/// An Enhance plan — the limits a website may use — as its id and name.
/// </summary>
/// <param name="Id">The plan's Enhance id, by which sites are created under it.</param>
/// <param name="Name">The plan's name.</param>
public sealed record EnhancePlan(int Id, string Name);
