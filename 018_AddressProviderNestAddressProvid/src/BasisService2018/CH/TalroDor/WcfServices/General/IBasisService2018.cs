namespace AddressProvider.NestAddressProvider.BasisService2018.CH.TalroDor.WcfServices.General {
    using System.Runtime.Serialization;
    using System;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="IsagWebServiceFaultDetails", Namespace="http://schemas.datacontract.org/2004/07/CH.TalroDor.WcfServices.General")]
    public partial class IsagWebServiceFaultDetails : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
    }
}

namespace AddressProvider.NestAddressProvider.BasisService2018 {
    using System.Xml.Serialization;
    using System;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://talrodor.ch/webservices/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SubjektKontaktpersonListenEintrag {
        
        private string anzeigeNameField;
        
        private int iD_SubjektField;
        
        private string firmennameField;
        
        private string nameField;
        
        private string zusatznameField;
        
        private string vornameField;
        
        private string anredeField;
        
        private string titelField;
        
        private string telefonField;
        
        private string telefaxField;
        
        private string mobilField;
        
        private string emailField;
        
        private string adressZusatzField;
        
        private string strasseHausField;
        
        private string strasseZusatzField;
        
        private string pLZField;
        
        private string ortField;
        
        private string plzOrtField;
        
        private string nationField;
        
        private System.Nullable<System.DateTime> geburtsdatumField;
        
        private string postleitzahlZusatzzifferField;
        
        private string briefanschriftField;
        
        private string briefanredeField;
        
        private string adressartField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string AnzeigeName {
            get {
                return this.anzeigeNameField;
            }
            set {
                this.anzeigeNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public int ID_Subjekt {
            get {
                return this.iD_SubjektField;
            }
            set {
                this.iD_SubjektField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Firmenname {
            get {
                return this.firmennameField;
            }
            set {
                this.firmennameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string Zusatzname {
            get {
                return this.zusatznameField;
            }
            set {
                this.zusatznameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string Vorname {
            get {
                return this.vornameField;
            }
            set {
                this.vornameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string Anrede {
            get {
                return this.anredeField;
            }
            set {
                this.anredeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string Titel {
            get {
                return this.titelField;
            }
            set {
                this.titelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public string Telefon {
            get {
                return this.telefonField;
            }
            set {
                this.telefonField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public string Telefax {
            get {
                return this.telefaxField;
            }
            set {
                this.telefaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public string Mobil {
            get {
                return this.mobilField;
            }
            set {
                this.mobilField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public string Email {
            get {
                return this.emailField;
            }
            set {
                this.emailField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public string AdressZusatz {
            get {
                return this.adressZusatzField;
            }
            set {
                this.adressZusatzField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public string StrasseHaus {
            get {
                return this.strasseHausField;
            }
            set {
                this.strasseHausField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public string StrasseZusatz {
            get {
                return this.strasseZusatzField;
            }
            set {
                this.strasseZusatzField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public string PLZ {
            get {
                return this.pLZField;
            }
            set {
                this.pLZField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public string Ort {
            get {
                return this.ortField;
            }
            set {
                this.ortField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public string PlzOrt {
            get {
                return this.plzOrtField;
            }
            set {
                this.plzOrtField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=18)]
        public string Nation {
            get {
                return this.nationField;
            }
            set {
                this.nationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=19)]
        public System.Nullable<System.DateTime> Geburtsdatum {
            get {
                return this.geburtsdatumField;
            }
            set {
                this.geburtsdatumField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=20)]
        public string PostleitzahlZusatzziffer {
            get {
                return this.postleitzahlZusatzzifferField;
            }
            set {
                this.postleitzahlZusatzzifferField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=21)]
        public string Briefanschrift {
            get {
                return this.briefanschriftField;
            }
            set {
                this.briefanschriftField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=22)]
        public string Briefanrede {
            get {
                return this.briefanredeField;
            }
            set {
                this.briefanredeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=23)]
        public string Adressart {
            get {
                return this.adressartField;
            }
            set {
                this.adressartField = value;
            }
        }

        public System.Collections.Generic.IDictionary<string, T> ToDictionary<T>(Func<string, T> valueSelector) {
            return new System.Collections.Generic.Dictionary<string, T> {
                {"Adressart", valueSelector(Adressart) },
                {"AdressZusatz", valueSelector(AdressZusatz) },
                {"Anrede", valueSelector(Anrede) },
                {"AnzeigeName", valueSelector(AnzeigeName) },
                {"Briefanrede", valueSelector(Briefanrede) },
                {"Briefanschrift", valueSelector(Briefanschrift) },
                {"Email", valueSelector(Email) },
                {"Firmenname", valueSelector(Firmenname) },
                {"Geburtsdatum", valueSelector(Geburtsdatum?.ToString("o")) },
                {"ID_Subjekt", valueSelector(ID_Subjekt.ToString())},
                {"Mobil", valueSelector(Mobil) },
                {"Name", valueSelector(Name) },
                {"Nation", valueSelector(Nation) },
                {"Ort", valueSelector(Ort) },
                {"PLZ", valueSelector(PLZ) },
                {"PlzOrt", valueSelector(PlzOrt) },
                {"PostleitzahlZusatzziffer", valueSelector(PostleitzahlZusatzziffer) },
                {"StrasseHaus", valueSelector(StrasseHaus) },
                {"StrasseZusatz", valueSelector(StrasseZusatz) },
                {"Telefax", valueSelector(Telefax) },
                {"Telefon", valueSelector(Telefon) },
                {"Titel", valueSelector(Titel) },
                {"Vorname", valueSelector(Vorname) },
                {"Zusatzname", valueSelector(Zusatzname) }
            };
        }
    }


    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://talrodor.ch/webservices/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class FindSubjektKontaktpersonRequest {
        
        private string nameField;
        
        private string vornameField;
        
        private System.Nullable<int> iD_SubjektField;
        
        private System.Nullable<System.DateTime> geburtsdatumField;
        
        private string strasseHausField;
        
        private string pLZField;
        
        private string ortsnameField;
        
        private System.Nullable<int> alleAdressartenField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Vorname {
            get {
                return this.vornameField;
            }
            set {
                this.vornameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=2)]
        public System.Nullable<int> ID_Subjekt {
            get {
                return this.iD_SubjektField;
            }
            set {
                this.iD_SubjektField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=3)]
        public System.Nullable<System.DateTime> Geburtsdatum {
            get {
                return this.geburtsdatumField;
            }
            set {
                this.geburtsdatumField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string StrasseHaus {
            get {
                return this.strasseHausField;
            }
            set {
                this.strasseHausField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string PLZ {
            get {
                return this.pLZField;
            }
            set {
                this.pLZField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string Ortsname {
            get {
                return this.ortsnameField;
            }
            set {
                this.ortsnameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=7)]
        public System.Nullable<int> AlleAdressarten {
            get {
                return this.alleAdressartenField;
            }
            set {
                this.alleAdressartenField = value;
            }
        }
    }


    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://talrodor.ch/webservices/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SubjektListenEintrag {
        
        private int iD_SubjektField;
        
        private string anredeField;
        
        private string nameField;
        
        private string zusatznameField;
        
        private string vornameField;
        
        private System.Nullable<int> geschlRechtsformField;
        
        private int statusField;
        
        private string adresseField;
        
        private System.Nullable<int> provisorischField;
        
        private string geburtsdatumField;
        
        private System.Nullable<System.DateTime> sterbedatumField;
        
        private string typStatusField;
        
        private string subjektTypField;
        
        private System.Nullable<int> einwohnerstatusField;
        
        private System.Nullable<int> iD_AdresseField;
        
        private string strasseField;
        
        private System.Nullable<short> hausNrField;
        
        private string hausNrZusatzField;
        
        private string postleitzahlField;
        
        private string ortsnameField;
        
        private string verbindungField;
        
        private System.Nullable<int> verbindungTypField;
        
        private System.Nullable<int> iD_SubjektzuordField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int ID_Subjekt {
            get {
                return this.iD_SubjektField;
            }
            set {
                this.iD_SubjektField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Anrede {
            get {
                return this.anredeField;
            }
            set {
                this.anredeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string Zusatzname {
            get {
                return this.zusatznameField;
            }
            set {
                this.zusatznameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string Vorname {
            get {
                return this.vornameField;
            }
            set {
                this.vornameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=5)]
        public System.Nullable<int> GeschlRechtsform {
            get {
                return this.geschlRechtsformField;
            }
            set {
                this.geschlRechtsformField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public int Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string Adresse {
            get {
                return this.adresseField;
            }
            set {
                this.adresseField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=8)]
        public System.Nullable<int> Provisorisch {
            get {
                return this.provisorischField;
            }
            set {
                this.provisorischField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public string Geburtsdatum {
            get {
                return this.geburtsdatumField;
            }
            set {
                this.geburtsdatumField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=10)]
        public System.Nullable<System.DateTime> Sterbedatum {
            get {
                return this.sterbedatumField;
            }
            set {
                this.sterbedatumField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public string TypStatus {
            get {
                return this.typStatusField;
            }
            set {
                this.typStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public string SubjektTyp {
            get {
                return this.subjektTypField;
            }
            set {
                this.subjektTypField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=13)]
        public System.Nullable<int> Einwohnerstatus {
            get {
                return this.einwohnerstatusField;
            }
            set {
                this.einwohnerstatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=14)]
        public System.Nullable<int> ID_Adresse {
            get {
                return this.iD_AdresseField;
            }
            set {
                this.iD_AdresseField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public string Strasse {
            get {
                return this.strasseField;
            }
            set {
                this.strasseField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=16)]
        public System.Nullable<short> HausNr {
            get {
                return this.hausNrField;
            }
            set {
                this.hausNrField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public string HausNrZusatz {
            get {
                return this.hausNrZusatzField;
            }
            set {
                this.hausNrZusatzField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=18)]
        public string Postleitzahl {
            get {
                return this.postleitzahlField;
            }
            set {
                this.postleitzahlField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=19)]
        public string Ortsname {
            get {
                return this.ortsnameField;
            }
            set {
                this.ortsnameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=20)]
        public string Verbindung {
            get {
                return this.verbindungField;
            }
            set {
                this.verbindungField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=21)]
        public System.Nullable<int> VerbindungTyp {
            get {
                return this.verbindungTypField;
            }
            set {
                this.verbindungTypField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=22)]
        public System.Nullable<int> ID_Subjektzuord {
            get {
                return this.iD_SubjektzuordField;
            }
            set {
                this.iD_SubjektzuordField = value;
            }
        }
    }
}

namespace AddressProvider.NestAddressProvider.BasisService2018 {
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="IBasisService", Namespace="http://talrodor.ch/webservices/")]
    public interface IBasisService2018 {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://talrodor.ch/webservices/IBasisService/FindSubjektKontaktperson", ReplyAction="http://talrodor.ch/webservices/IBasisService/FindSubjektKontaktpersonResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AddressProvider.NestAddressProvider.BasisService2018.CH.TalroDor.WcfServices.General.IsagWebServiceFaultDetails), Action="http://talrodor.ch/webservices/IBasisService/FindSubjektKontaktpersonIsagWebServiceF" +
            "aultDetailsFault", Name="IsagWebServiceFaultDetails", Namespace="http://schemas.datacontract.org/2004/07/CH.TalroDor.WcfServices.General")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        AddressProvider.NestAddressProvider.BasisService2018.SubjektKontaktpersonListenEintrag[] FindSubjektKontaktperson(AddressProvider.NestAddressProvider.BasisService2018.FindSubjektKontaktpersonRequest req);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://talrodor.ch/webservices/IBasisService/FindSubjektKontaktperson", ReplyAction="http://talrodor.ch/webservices/IBasisService/FindSubjektKontaktpersonResponse")]
        System.Threading.Tasks.Task<AddressProvider.NestAddressProvider.BasisService2018.SubjektKontaktpersonListenEintrag[]> FindSubjektKontaktpersonAsync(AddressProvider.NestAddressProvider.BasisService2018.FindSubjektKontaktpersonRequest req);
    }
}
