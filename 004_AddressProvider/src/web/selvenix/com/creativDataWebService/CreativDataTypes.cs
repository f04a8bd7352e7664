namespace web.selvenix.com.creativDataWebService {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CreativDataResponse", Namespace="http://service.example/creativDataWebService/")]
    public class CreativDataResponse {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public CreativState State { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public CreativTable Table { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CreativState", Namespace="http://service.example/creativDataWebService/")]
    public class CreativState {
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public int Code { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string Text { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CreativFilter", Namespace="http://service.example/creativDataWebService/")]
    public class CreativFilter {
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public int Type { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string Value { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CreativColumn", Namespace="http://service.example/creativDataWebService/")]
    public class CreativColumn {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Name { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CreativRow", Namespace="http://service.example/creativDataWebService/")]
    public class CreativRow {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public CreativCell[] Cells { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CreativCell", Namespace="http://service.example/creativDataWebService/")]
    public class CreativCell {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Value { get; set; }
    }
}
