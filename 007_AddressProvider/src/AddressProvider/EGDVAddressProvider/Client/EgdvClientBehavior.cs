/*
 * An endpoint behavior whose only active hook attaches a message inspector carrying the tenant
 * number to the client runtime; the other IEndpointBehavior hooks do nothing. As a configuration
 * extension element it reports its own type and creates a copy with the same tenant number.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Configuration;
using System.ServiceModel.Dispatcher;

namespace AddressProvider.EGDVAddressProvider.Client;

public class EgdvClientBehavior(string tenantNo) : BehaviorExtensionElement, IEndpointBehavior
{
    readonly string tenantNo = tenantNo;

    public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }

    public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
    {
        clientRuntime.MessageInspectors.Add(new EgdvMessageInspector(tenantNo));
    }

    public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) { }

    public void Validate(ServiceEndpoint endpoint) { }

    protected override object CreateBehavior()
    {
        return new EgdvClientBehavior(tenantNo);
    }

    public override Type BehaviorType
    {
        get { return typeof(EgdvClientBehavior); }
    }
}
