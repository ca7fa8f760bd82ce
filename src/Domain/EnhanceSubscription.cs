namespace Renrelia.Hostpanel.Plugins.Enhance.Domain;

/// <summary>
/// An Enhance subscription — a website's disk and traffic limits — as Enhance reports them.
/// </summary>
/// <param name="Id">The subscription's Enhance id.</param>
/// <param name="PlanName">The name of the subscription's plan.</param>
/// <param name="DiskUsedBytes">The disk the website holds, or <c>null</c> when Enhance reports nothing.</param>
/// <param name="DiskLimitBytes">The most disk the website may hold, or <c>null</c> for no limit.</param>
/// <param name="TrafficLimitBytes">The most traffic the website may use, or <c>null</c> for no limit.</param>
public sealed record EnhanceSubscription(int Id, string PlanName, long? DiskUsedBytes, long? DiskLimitBytes, long? TrafficLimitBytes);
