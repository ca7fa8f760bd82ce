using System.Net;
using Renrelia.Hostpanel.Plugins.Enhance.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.Enhance.Domain;

namespace Renrelia.Hostpanel.Plugins.Enhance.Application;

/// <summary>
/// The login a customer is owned by, read the way Enhance keeps it: the customer holds a login's id and that
/// login carries its address.
/// </summary>
internal static class EnhanceOwnerLogin
{
    /// <summary>
    /// Read the login the customer's owner id points at, or a failure where that cannot be read – 404 when the
    /// customer names no owner login or none of its logins carries that id.
    /// </summary>
    public static async Task<EnhanceReply<EnhanceLogin>> FindAsync(IEnhanceApi api, EnhanceCustomer customer, CancellationToken ct)
    {
        // With no owner login id, the result is 404 before any call is made.
        if (customer.OwnerLoginId is not { } loginId)
        {
            return EnhanceReply<EnhanceLogin>.Failure(HttpStatusCode.NotFound);
        }

        var logins = await api.ListLoginsAsync(customer.Id, ct);
        if (!logins.TryGetValue(out var found))
        {
            return EnhanceReply<EnhanceLogin>.Failure(logins.Status);
        }
        var owner = found.FirstOrDefault(login => login.Id == loginId);
        // An owner id that none of the logins carries also gives 404, so the caller cannot tell it
        // from a customer with no owner id. A success carries the listing's status.
        return owner is null ? EnhanceReply<EnhanceLogin>.Failure(HttpStatusCode.NotFound) : EnhanceReply<EnhanceLogin>.Success(owner, logins.Status);
    }
}
