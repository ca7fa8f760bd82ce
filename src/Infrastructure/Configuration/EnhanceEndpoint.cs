using System;
using System.Linq;
using System.Net.Http.Headers;
using Hostpanel.Sdk.Plugins.Provisioning;
using Renrelia.Hostpanel.Plugins.Enhance.Domain;
using Renrelia.Hostpanel.Plugins.Enhance.Domain.Enums;
using Renrelia.Hostpanel.Plugins.Enhance.Domain.Exceptions;

namespace Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Configuration;

/// <summary>
/// A validated Enhance server: where the control plane answers, and the merchant
/// organisation and token that prove who we are.
/// </summary>
public sealed class EnhanceEndpoint
{
    private const string BearerScheme = "Bearer";
    private const string ApiPath = "api/";

    private const int SecureDefaultPort = 443;
    private const int PlainDefaultPort = 80;

    private readonly string _token;

    private EnhanceEndpoint(Uri panelAddress, Uri clientAddress, Guid organisationId, string token)
    {
        PanelAddress = panelAddress;
        ClientAddress = clientAddress;
        ApiRoot = new Uri(panelAddress, ApiPath);
        OrganisationId = organisationId;
        _token = token;
    }

    /// <summary>
    /// Where the control plane itself is reached.
    /// </summary>
    public Uri PanelAddress { get; }

    /// <summary>
    /// Where users' panels are reached.
    /// </summary>
    public Uri ClientAddress { get; }

    /// <summary>
    /// Base for every EnhanceRoutes path; those paths have no leading slash, so they resolve under
    /// api/.
    /// </summary>
    public Uri ApiRoot { get; }

    /// <summary>
    /// The merchant organisation.
    /// </summary>
    public Guid OrganisationId { get; }

    /// <summary>
    /// Throws EnhanceServerSettingException naming the first bad setting, checking the token, then
    /// the organisation, then the address.
    /// </summary>
    public static EnhanceEndpoint Create(PanelServerConnection server)
    {
        string token = server.ApiToken;

        // The token must be bounded and whitespace-free so that it fits on one header line.
        if (string.IsNullOrWhiteSpace(token))
            throw new EnhanceServerSettingException(EnhanceServerSetting.TokenMissing);
        // A blank token is reported as missing before this check, so a blank token never reaches
        // the format error.
        if (!EnhanceText.IsSendable(token, EnhanceLimits.TokenMaxLength)
            || token.Any(char.IsWhiteSpace))
            throw new EnhanceServerSettingException(EnhanceServerSetting.Token);

        // Every account route is `orgs/{id}/…`; without a parseable merchant
        // organisation the client cannot construct any request.
        if (!EnhanceReference.TryParse(server.AccountId, out Guid organisationId))
            throw new EnhanceServerSettingException(EnhanceServerSetting.Organisation);

        // The panel address is built first because the client address falls back to it.
        Uri panelAddress = PanelAddressOf(server);
        return new EnhanceEndpoint(panelAddress, ClientAddressOf(server, panelAddress),
            organisationId, token);
    }

    /// <summary>
    /// The control plane's address, built from the server's hostname.
    /// </summary>
    private static Uri PanelAddressOf(PanelServerConnection server)
    {
        // 253 is the DNS limit on a full host name.
        if (!EnhanceText.IsSendable(server.Hostname, EnhanceLimits.DomainMaxLength))
            throw new EnhanceServerSettingException(EnhanceServerSetting.Address);
        try
        {
            // The default port follows the scheme, 443 with SSL and otherwise 80; an
            // ArgumentException from here becomes an address setting error.
            return PanelServerAddress.BaseUri(
                server, server.UseSsl ? SecureDefaultPort : PlainDefaultPort);
        }
        catch (ArgumentException)
        {
            throw new EnhanceServerSettingException(EnhanceServerSetting.Address);
        }
    }

    /// <summary>
    /// The address built from the public hostname, falling back to the panel address
    /// when the server has none or it is not usable.
    /// </summary>
    private static Uri ClientAddressOf(PanelServerConnection server, Uri panelAddress)
    {
        // An unusable public hostname is not an error; clients are sent to the panel address
        // instead.
        if (!EnhanceText.IsSendable(server.PublicHostname, EnhanceLimits.DomainMaxLength))
            return panelAddress;
        try
        {
            // Reuses the panel address checks on a copy with the public hostname swapped in,
            // keeping the server's port and SSL settings.
            return PanelAddressOf(server with { Hostname = server.PublicHostname });
        }
        catch (EnhanceServerSettingException)
        {
            return panelAddress;
        }
    }

    /// <summary>
    /// The token leaves this class only through this header; ToString never includes it.
    /// </summary>
    public AuthenticationHeaderValue Authorization() => new(BearerScheme, _token);

    public override string ToString() => PanelAddress.ToString();
}
