/*
 * Wraps a generated WCF client for a remote interface service, over a basic HTTP binding that
 * accepts replies of any size up to int.MaxValue. Every request carries the tenant id through the
 * attached behavior. GetInterfaceDefinition and Search send an empty interface name and wrap the
 * raw responses. EgdvQuery turns its filled properties into a one-row request, and
 * EgdvSearchResult maps each response row back into a list of properties.
 */
using System;
using System.Linq;
using System.ServiceModel;
using ElvoVo;
using System.Collections.Generic;
using System.ServiceModel.Channels;
using Obritra.eGov.Iface.Contracts;

namespace AddressProvider.EGDVAddressProvider.Client;

public class EgdvClient : IfaceServiceClient
{
    public EgdvClient()
            : this("TENANT_ID", "http://eservices.example/eServices/Village/GeverService")
    { }

    public EgdvClient(string tenant, string uri)
        : base(new BasicHttpBinding() { MaxReceivedMessageSize = int.MaxValue }, new EndpointAddress(uri))
    {
        // The behavior is added here in the constructor, before any call opens the channel, so
        // every request the client sends carries the tenant header.
        Endpoint.Behaviors.Add(new EgdvClientBehavior(tenant));
    }

    public bool IsAlive()
    {
        // Only the exact reply "Alive" counts as alive; any exception, including a communication
        // fault, is swallowed and reported as false.
        try { return base.IsAlive() == "Alive"; }
        catch (Exception) { }

        return false;
    }

    public EgdvDefinition GetInterfaceDefinition()
    {
        return new EgdvDefinition(GetInterfaceDefinition(new InterfaceDefinitionRequest(), string.Empty));
    }

    public EgdvSearchResult Search(EgdvQuery query)
    {
        return new EgdvSearchResult(ExecuteMethod(query.GetRequest(), string.Empty));
    }
}

[Serializable]
public class EgdvProperty
{
    public string? Key { get; set; }
    public string? Value { get; set; }
    public string? Description { get; set; }
    public int Position { get; set; }
    public AccessType AccessType { get; set; }
    public PropertyDataType DataType { get; set; }
    public PropertyOperator Operator { get; set; }
}

public class EgdvQuery : List<EgdvProperty>
{
    public EgdvQuery()
    {
        MethodName = "Selektiere";
        ItemsPerPage = 250;
        PageNumber = 1;
    }

    public string MethodName { get; private set; }
    public int ItemsPerPage { get; set; }
    public int PageNumber { get; set; }

    public ExecuteMethodRequest GetRequest()
    {
        // A property is sent only if some character remains after trimming underscores, dots and
        // spaces from both ends: "__._" is dropped, while "_A_" is kept.
        List<EgdvProperty> query = this.Where(x => x.Value!.Trim(['_', '.', ' ']).Any()).ToList();

        // All kept properties go into a single row in list order, so column i of Properties and
        // value i of the row describe the same field.
        return new ExecuteMethodRequest
        {
            Method = new MethodDefinition { Name = MethodName },
            Paging = new PagingInfo { ItemsPerPage = ItemsPerPage, PageNumber = PageNumber },
            Data = new ObritraDataTable
            {
                Properties = query.Select(x => new PropertyDefinition { Name = x.Key }).ToArray(),
                Rows = new PropertyData[][] { query.Select(x => new PropertyData { Operator = x.Operator, Value = x.Value }).ToArray() }
            }
        };
    }
}

[Serializable]
public class EgdvSearchResult : List<List<EgdvProperty>>
{
    public string? RuntimeId { get; set; }
    public ResultState ResultState { get; set; }

    public EgdvSearchResult() { }

    public EgdvSearchResult(ExecuteMethodResponse result)
    {
        ResultState = result.State;
        RuntimeId = result.RuntimeId;

        // An empty or zero-count response yields no rows, but State and RuntimeId are still set
        // above.
        if (result.TotalRecordCount <= 0 || !result.Data.Rows.Any())
            return;

        foreach (PropertyData[] row in result.Data.Rows)
        {
            // New property objects are built for each row, so the rows never share instances.
            List<EgdvProperty> rowProperties = result.Data.Properties
                .ToList()
                .Select(x => new EgdvProperty
                {
                    Key = x.Name,
                    AccessType = x.AccessType,
                    DataType = x.DataType,
                    Position = x.Position,
                    Description = x.Description
                }).ToList();

            foreach (EgdvProperty egdvProperty in rowProperties)
            {
                // A value is taken from the row by the property's Position and not by its order in
                // Properties. Position 3 reads row[3]. An index out of range leaves Value and
                // Operator unset.
                PropertyData? data = row.ElementAtOrDefault(egdvProperty.Position);
                if (data == null) continue;

                egdvProperty.Value = data.Value;
                egdvProperty.Operator = data.Operator;
            }

            this.Add(rowProperties);
        }
    }
}
