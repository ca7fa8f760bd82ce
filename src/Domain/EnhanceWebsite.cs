namespace Renrelia.Hostpanel.Plugins.Enhance.Domain;

/// <summary>
/// An Enhance website — the unit an order's subscription maps to — as its identity and name.
/// </summary>
/// <param name="Id">The website's Enhance id, by which the module then addresses it.</param>
/// <param name="Domain">The domain the website serves.</param>
public sealed record EnhanceWebsite(Guid Id, string Domain);
