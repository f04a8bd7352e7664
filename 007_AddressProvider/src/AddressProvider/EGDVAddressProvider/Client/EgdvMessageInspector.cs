/*
 * Client inspector that adds the tenant number to every outgoing request as a SOAP header named
 * GemeindeId in a fixed namespace. BeforeSendRequest returns null as the correlation state, and
 * replies pass through untouched.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace AddressProvider.EGDVAddressProvider.Client;

public class EgdvMessageInspector(string tenantNo) : IClientMessageInspector
{
    readonly string tenantNo = tenantNo;

    public void AfterReceiveReply(ref Message reply, object correlationState) { }

    public object BeforeSendRequest(ref Message request, IClientChannel channel)
    {
        MessageHeader<string> header = new(tenantNo);
        MessageHeader untypedHeader = header.GetUntypedHeader("GemeindeId", "http://village.egov.obritra.ch/");

        request.Headers.Add(untypedHeader);

        return null!;
    }
}
