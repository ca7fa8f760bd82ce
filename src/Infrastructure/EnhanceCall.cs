using System.Net.Http; using Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Enums;
namespace Renrelia.Hostpanel.Plugins.Enhance.Infrastructure;
/// <summary>One call in the client's contract—what it does, how, and what a 404 truthfully means.</summary>
internal sealed record EnhanceCall(
    EnhanceOperation Operation,
    HttpMethod Method,
    string Route,
    object? Body,
    EnhanceNotFoundMeaning NotFound = EnhanceNotFoundMeaning.Resource);
