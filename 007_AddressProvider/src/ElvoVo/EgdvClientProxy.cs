namespace ElvoVo
{
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="InterfaceInfo", Namespace="http://schemas.datacontract.org/2004/07/ElvoVo")]
    public partial class InterfaceInfo : object, System.Runtime.Serialization.IExtensibleDataObject
    {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string ConnectionStringField;
        
        private System.Globalization.CultureInfo CultureField;
        
        private string DatabaseNameField;
        
        private string HostnameField;

        private string NameField;

        private string ServerPortField;

        private string SysemIdField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ConnectionString
        {
            get
            {
                return this.ConnectionStringField;
            }
            set
            {
                this.ConnectionStringField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Globalization.CultureInfo Culture
        {
            get
            {
                return this.CultureField;
            }
            set
            {
                this.CultureField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DatabaseName
        {
            get
            {
                return this.DatabaseNameField;
            }
            set
            {
                this.DatabaseNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Hostname
        {
            get
            {
                return this.HostnameField;
            }
            set
            {
                this.HostnameField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name
        {
            get
            {
                return this.NameField;
            }
            set
            {
                this.NameField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ServerPort
        {
            get
            {
                return this.ServerPortField;
            }
            set
            {
                this.ServerPortField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SysemId
        {
            get
            {
                return this.SysemIdField;
            }
            set
            {
                this.SysemIdField = value;
            }
        }
    }
}

namespace Obritra.eGov.Iface.Contracts
{
    using System.Runtime.Serialization;
    using ElvoVo;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="Authentification", Namespace="http://schemas.datacontract.org/2004/07/Obritra.eGov.Iface.Contracts")]
    public partial class Authentification : object, System.Runtime.Serialization.IExtensibleDataObject
    {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string AppPasswordField;
        
        private string AppUsernameField;
        
        private string DbPasswordField;
        
        private string DbUsernameField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AppPassword
        {
            get
            {
                return this.AppPasswordField;
            }
            set
            {
                this.AppPasswordField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AppUsername
        {
            get
            {
                return this.AppUsernameField;
            }
            set
            {
                this.AppUsernameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DbPassword
        {
            get
            {
                return this.DbPasswordField;
            }
            set
            {
                this.DbPasswordField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DbUsername
        {
            get
            {
                return this.DbUsernameField;
            }
            set
            {
                this.DbUsernameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ExecuteMethodRequest", Namespace="http://schemas.datacontract.org/2004/07/Obritra.eGov.Iface.Contracts")]
    public partial class ExecuteMethodRequest : RequestBase
    {
        
        private ElvoVo.ObritraDataTable DataField;
        
        private ElvoVo.MethodDefinition MethodField;
        
        private ElvoVo.PagingInfo PagingField;
        
        private string RuntimeIdField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ElvoVo.ObritraDataTable Data
        {
            get
            {
                return this.DataField;
            }
            set
            {
                this.DataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ElvoVo.MethodDefinition Method
        {
            get
            {
                return this.MethodField;
            }
            set
            {
                this.MethodField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ElvoVo.PagingInfo Paging
        {
            get
            {
                return this.PagingField;
            }
            set
            {
                this.PagingField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RuntimeId
        {
            get
            {
                return this.RuntimeIdField;
            }
            set
            {
                this.RuntimeIdField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ExecuteMethodResponse", Namespace="http://schemas.datacontract.org/2004/07/Obritra.eGov.Iface.Contracts")]
    public partial class ExecuteMethodResponse : ResponseBase
    {
        
        private ElvoVo.ObritraDataTable DataField;
        
        private string RuntimeIdField;
        
        private long TotalRecordCountField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ElvoVo.ObritraDataTable Data
        {
            get
            {
                return this.DataField;
            }
            set
            {
                this.DataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RuntimeId
        {
            get
            {
                return this.RuntimeIdField;
            }
            set
            {
                this.RuntimeIdField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long TotalRecordCount
        {
            get
            {
                return this.TotalRecordCountField;
            }
            set
            {
                this.TotalRecordCountField = value;
            }
        }
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
public partial class IfaceServiceClient : System.ServiceModel.ClientBase<IIfaceService>, IIfaceService
{

    public IfaceServiceClient()
    {
    }

    public IfaceServiceClient(string endpointConfigurationName) : 
            base(endpointConfigurationName)
    {
    }

    public IfaceServiceClient(string endpointConfigurationName, string remoteAddress) : 
            base(endpointConfigurationName, remoteAddress)
    {
    }

    public IfaceServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(endpointConfigurationName, remoteAddress)
    {
    }

    public IfaceServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(binding, remoteAddress)
    {
    }

    public Obritra.eGov.Iface.Contracts.ExecuteMethodResponse ExecuteMethod(Obritra.eGov.Iface.Contracts.ExecuteMethodRequest executeRequest, string interfaceName)
    {
        return Channel.ExecuteMethod(executeRequest, interfaceName);
    }

    public Obritra.eGov.Iface.Contracts.InterfaceDefinitionResponse GetInterfaceDefinition(Obritra.eGov.Iface.Contracts.InterfaceDefinitionRequest interfaceDefinitionRequest, string interfaceName)
    {
        return Channel.GetInterfaceDefinition(interfaceDefinitionRequest, interfaceName);
    }

    public string IsAlive()
    {
        return Channel.IsAlive();
    }
}
