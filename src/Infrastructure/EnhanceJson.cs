using System.Text.Json; using System.Text.Json.Serialization;
namespace Renrelia.Hostpanel.Plugins.Enhance.Infrastructure;
/// <summary>
/// One shared instance, because System.Text.Json locks options after first use. Every setting must
/// be made here.
/// </summary>
internal static class EnhanceJson
{
    /// <summary>Web defaults are exactly the contract: camelCase both ways, reads that tolerate extra fields; nulls are left out when writing.</summary>
    public static JsonSerializerOptions Options { get; } = new(JsonSerializerDefaults.Web) { DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull };
}
