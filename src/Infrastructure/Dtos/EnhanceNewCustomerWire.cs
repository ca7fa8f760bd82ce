/*
 * The request body a customer create sends: the customer's name alone.
 */
namespace Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Dtos;
internal sealed record EnhanceNewCustomerWire(string Name);
