namespace AddressProvider.AbacusAddressProvider.AbacusService_2014
{
    using System;
    using System.CodeDom.Compiler;
    using System.ServiceModel;
    using System.Xml.Serialization;

    internal static class AbaConnectNamespace
    {
        public const string Core = "http://www.abacus.ch/abaconnect/2007.10/core/AbaConnectTypes";
        public const string Address = "http://www.abacus.ch/abaconnect/2014.00/adre/AddressTypes";
    }

    [GeneratedCode("svcutil", "4.0.30319.33440")]
    [Serializable]
    [XmlType(Namespace = AbaConnectNamespace.Core)]
    public class AbaConnectFaultType
    {
        public string Message { get; set; }
    }

    [GeneratedCode("svcutil", "4.0.30319.33440")]
    [Serializable]
    [XmlType(Namespace = AbaConnectNamespace.Core)]
    public class LoginType
    {
        /// <summary>
        /// A UserLogin to log in, the LoginToken of the session for every later call.
        /// </summary>
        [XmlElement("LoginToken", typeof(string))]
        [XmlElement("UserLogin", typeof(UserLoginType))]
        public object Item { get; set; }
    }

    [GeneratedCode("svcutil", "4.0.30319.33440")]
    [Serializable]
    [XmlType(Namespace = AbaConnectNamespace.Core)]
    public class UserLoginType
    {
        public string UserName { get; set; }

        public string Password { get; set; }

        public int Mandant { get; set; }
    }

    [GeneratedCode("svcutil", "4.0.30319.33440")]
    [Serializable]
    [XmlType(Namespace = AbaConnectNamespace.Core)]
    public class LoginLogoutResponseType
    {
        public string LoginToken { get; set; }
    }

    [GeneratedCode("svcutil", "4.0.30319.33440")]
    [Serializable]
    [XmlType(Namespace = AbaConnectNamespace.Core)]
    public class PingType
    {
        public string Echo { get; set; }
    }

    [GeneratedCode("svcutil", "4.0.30319.33440")]
    [Serializable]
    [XmlType(Namespace = AbaConnectNamespace.Core)]
    public class RequestFinishedType
    {
        public string RequestID { get; set; }
    }

    [GeneratedCode("svcutil", "4.0.30319.33440")]
    [Serializable]
    [XmlType(Namespace = AbaConnectNamespace.Core)]
    public class RequestParameterType
    {
        public LoginType Login { get; set; }

        public LevelType Level { get; set; }

        [XmlIgnore]
        public bool LevelSpecified { get; set; }

        public int Revision { get; set; }
    }

    [GeneratedCode("svcutil", "4.0.30319.33440")]
    [Serializable]
    [XmlType(Namespace = AbaConnectNamespace.Core)]
    public class ResponseMessageType
    {
        public string RequestID { get; set; }

        public bool IsFinished { get; set; }

        public string Bookmark { get; set; }

        [XmlElement("Message")]
        public MessageType[] Messages { get; set; }
    }

    [GeneratedCode("svcutil", "4.0.30319.33440")]
    [Serializable]
    [XmlType(Namespace = AbaConnectNamespace.Core)]
    public class MessageType
    {
        public LevelType Level { get; set; }

        public string Code { get; set; }

        public string Text { get; set; }
    }

    [GeneratedCode("svcutil", "4.0.30319.33440")]
    [Serializable]
    [XmlType(Namespace = AbaConnectNamespace.Core)]
    public class ObjectDataType
    {
        [XmlElement("StringData")]
        public StringDataType[] StringData { get; set; }

        [XmlElement("LongData")]
        public LongDataType[] LongData { get; set; }

        [XmlElement("DateData")]
        public DateDataType[] DateData { get; set; }
    }

    [GeneratedCode("svcutil", "4.0.30319.33440")]
    [Serializable]
    [XmlType(Namespace = AbaConnectNamespace.Core)]
    public class StringDataType
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    [GeneratedCode("svcutil", "4.0.30319.33440")]
    [Serializable]
    [XmlType(Namespace = AbaConnectNamespace.Core)]
    public class LongDataType
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlText]
        public long Value { get; set; }
    }

    [GeneratedCode("svcutil", "4.0.30319.33440")]
    [Serializable]
    [XmlType(Namespace = AbaConnectNamespace.Core)]
    public class DateDataType
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlText]
        public DateTime Value { get; set; }
    }

    [GeneratedCode("svcutil", "4.0.30319.33440")]
    [Serializable]
    [XmlType(Namespace = AbaConnectNamespace.Core)]
    public class CheckInteroperabilityType
    {
    }

    [GeneratedCode("svcutil", "4.0.30319.33440")]
    [Serializable]
    [XmlType(Namespace = AbaConnectNamespace.Core)]
    public class CheckInteroperabilityResponseType
    {
    }

    [GeneratedCode("svcutil", "4.0.30319.33440")]
    [Serializable]
    [XmlType(Namespace = AbaConnectNamespace.Core)]
    public class IsSessionAliveType
    {
    }

    [GeneratedCode("svcutil", "4.0.30319.33440")]
    [Serializable]
    [XmlType(Namespace = AbaConnectNamespace.Core)]
    public class IsSessionAliveResponseType
    {
    }

    [GeneratedCode("svcutil", "4.0.30319.33440")]
    [Serializable]
    [XmlType(Namespace = AbaConnectNamespace.Address)]
    public class AddressNoteComType
    {
    }

    [GeneratedCode("svcutil", "4.0.30319.33440")]
    [Serializable]
    [XmlType(Namespace = AbaConnectNamespace.Address)]
    public class RequestType
    {
        public RequestParameterType AbaConnectParam { get; set; }

        public FindType FindParam { get; set; }
    }

    [GeneratedCode("svcutil", "4.0.30319.33440")]
    [Serializable]
    [XmlType(Namespace = AbaConnectNamespace.Address)]
    public class FindType
    {
        public int Index { get; set; }

        [XmlIgnore]
        public bool IndexSpecified { get; set; }

        public OperationType Operation { get; set; }

        public string Bookmark { get; set; }

        public ObjectDataType KeyFields { get; set; }
    }

    [GeneratedCode("svcutil", "4.0.30319.33440")]
    [Serializable]
    [XmlType(Namespace = AbaConnectNamespace.Address)]
    public class ResponseType
    {
        public ResponseMessageType ResponseMessage { get; set; }

        [XmlElement("DataContainer")]
        public DataContainerType[] DataContainer { get; set; }
    }

    [GeneratedCode("svcutil", "4.0.30319.33440")]
    [Serializable]
    [XmlType(Namespace = AbaConnectNamespace.Address)]
    public class DataContainerType
    {
        public AddressComType Address { get; set; }
    }
}
