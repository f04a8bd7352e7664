/*
 * Turns an interface-definition response into a list of method names and a list of property
 * descriptions. On any state other than Success both lists are set empty, so callers can enumerate
 * them without null checks, and ResultState is kept either way so the failure can be inspected.
 */
using System.Linq;
using ElvoVo;
using System.Collections.Generic;
using Obritra.eGov.Iface.Contracts;

namespace AddressProvider.EGDVAddressProvider.Client;

public class EgdvDefinition
{
    public ResultState ResultState { get; set; }
    public List<EgdvProperty> Definitions { get; set; }
    public List<string> Methods { get; set; }

    public EgdvDefinition(InterfaceDefinitionResponse response)
    {
        ResultState = response.State;
        if (ResultState.State != StateType.Success)
        {
            Methods = [];
            Definitions = [];
            return;
        }

        Methods = response.InterfaceDefinition.Methods.Select(x => x.Name).ToList();
        Definitions = response.InterfaceDefinition.Properties
            .Select(x => new EgdvProperty
            {
                Key = x.Name,
                AccessType = x.AccessType,
                DataType = x.DataType,
                Position = x.Position,
                Description = x.Description
            })
            .ToList();
    }
}
