/*
 * Describes one address record as an XmlSerializer contract. Each private field backs one public
 * property, and the attributes on those properties fix three things: the XML element names, their
 * sequence, and whether an element is written at all. Value-type members come in pairs with an
 * XmlIgnore'd Specified flag. A caller must set both the value and its flag for the value to
 * appear in outgoing XML, and can read the flag back to learn whether incoming XML carried that
 * element. Strings, the note array and the nested extended-fields object use null to mean absent
 * instead. Every property only stores and returns its backing field, so all rules come from the
 * serializer attributes.
 */
namespace AddressProvider.AbacusAddressProvider.AbacusService_2014
{
    /// <summary>
    /// These class attributes steer tooling, not the accessors. GeneratedCode tags the type as
    /// svcutil output. Serializable lets the runtime's binary formatter copy its private fields.
    /// DebuggerStepThrough makes the debugger step over the trivial get and set bodies, and
    /// DesignerCategory("code") keeps Visual Studio from opening it in a designer. XmlType places
    /// the type and its child elements in the namespace it names, so a mismatched namespace in
    /// incoming XML leaves elements unread.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.0.30319.33440")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.abacus.ch/abaconnect/2014.00/adre/AddressTypes")]
    public class AddressComType {
        
        /// <summary>
        /// Backs AddressNote. Null and an empty array both produce no AddressNote elements on
        /// output, so a caller cannot send an explicit empty list.
        /// </summary>
        private AddressNoteComType[] addressNoteField;
        
        /// <summary>
        /// A long cannot be null, so 0 here looks the same whether it was read, set or never
        /// touched; addressNumberFieldSpecified carries that distinction instead.
        /// </summary>
        private long addressNumberField;
        
        /// <summary>
        /// Starts false, so a new instance omits AddressNumber from its XML until a caller sets
        /// AddressNumberSpecified. Each later field whose name ends in FieldSpecified plays the
        /// same role for the value field just above it.
        /// </summary>
        private bool addressNumberFieldSpecified;
        
        /// <summary>
        /// String fields such as this one have no companion flag: null is their absent state, and
        /// every one starts as null on a new instance.
        /// </summary>
        private string lastNameField;
        
        private string firstNameField;
        
        private string codeNameField;
        
        private string countryField;
        
        private string zIPField;
        
        private string cityField;
        
        private string languageField;
        
        private string supplementField;
        
        private string line1Field;
        
        private string line2Field;
        
        private string line3Field;
        
        private string line4Field;
        
        /// <summary>
        /// Int values such as the salutation number and industry code start at 0. That 0 is sent
        /// only when the matching Specified field is true, so an unset int never reaches the
        /// receiver as a real 0.
        /// </summary>
        private int salutationNumberField;
        
        private bool salutationNumberFieldSpecified;
        
        private int industryCodeField;
        
        private bool industryCodeFieldSpecified;
        
        private string salutationNameField;
        
        private string titleField;
        
        private string textField;
        
        private string websiteField;
        
        private string emailField;
        
        private string phone1Field;
        
        private string phone2Field;
        
        private string mobileField;
        
        private string faxField;
        
        private string free1Field;
        
        private string free2Field;
        
        /// <summary>
        /// Nullable date fields like this one have two separate absent states. A false Specified
        /// flag omits the element entirely, while a true flag with a null value writes an element
        /// marked xsi:nil, because the property is declared IsNullable.
        /// </summary>
        private System.Nullable<System.DateTime> freeDateField;
        
        private bool freeDateFieldSpecified;
        
        /// <summary>
        /// The bool flags from here through the isExternal3 pair default to false. That false means
        /// something to the receiver only when its Specified partner is true; otherwise the element
        /// is left out and the stored false says nothing.
        /// </summary>
        private bool inactiveField;
        
        private bool inactiveFieldSpecified;
        
        private string stateField;
        
        private int numberOfContactsField;
        
        private bool numberOfContactsFieldSpecified;
        
        private bool isOrderProcessingCustomerField;
        
        private bool isOrderProcessingCustomerFieldSpecified;
        
        private bool isDebtorField;
        
        private bool isDebtorFieldSpecified;
        
        private bool isAccountPayableField;
        
        private bool isAccountPayableFieldSpecified;
        
        private bool isPayrollAddressField;
        
        private bool isPayrollAddressFieldSpecified;
        
        private bool isHumanResourcesAddressField;
        
        private bool isHumanResourcesAddressFieldSpecified;
        
        private bool nameCodeAvailableField;
        
        private bool nameCodeAvailableFieldSpecified;
        
        private bool isInventoryField;
        
        private bool isInventoryFieldSpecified;
        
        private bool isPayrollLightField;
        
        private bool isPayrollLightFieldSpecified;
        
        private bool isWorXField;
        
        private bool isWorXFieldSpecified;
        
        private bool isEPayField;
        
        private bool isEPayFieldSpecified;
        
        private bool isProjectField;
        
        private bool isProjectFieldSpecified;
        
        private bool isAbaShopField;
        
        private bool isAbaShopFieldSpecified;
        
        private bool isGeneralLedgerAddressField;
        
        private bool isGeneralLedgerAddressFieldSpecified;
        
        private bool isSCMAddressField;
        
        private bool isSCMAddressFieldSpecified;
        
        private bool isExternal1Field;
        
        private bool isExternal1FieldSpecified;
        
        private bool isExternal2Field;
        
        private bool isExternal2FieldSpecified;
        
        private bool isExternal3Field;
        
        private bool isExternal3FieldSpecified;
        
        /// <summary>
        /// Unlike freeDateField, the modification and entry date fields carry no DataType on their
        /// properties. They therefore travel as full date-time values, time of day included.
        /// </summary>
        private System.Nullable<System.DateTime> modificationDateField;
        
        private bool modificationDateFieldSpecified;
        
        private int modifiedByField;
        
        private bool modifiedByFieldSpecified;
        
        private System.Nullable<System.DateTime> entryDateField;
        
        private bool entryDateFieldSpecified;
        
        private int enteredByField;
        
        private bool enteredByFieldSpecified;
        
        private string textField1Field;
        
        private string textField2Field;
        
        private string textField3Field;
        
        private string textField4Field;
        
        private string infoField1Field;
        
        private string infoField2Field;
        
        private string infoField3Field;
        
        private string infoField4Field;
        
        private string infoField5Field;
        
        private string infoField6Field;
        
        /// <summary>
        /// The four decimal fields default to 0m. Like the ints, each needs its Specified partner
        /// set before it is sent.
        /// </summary>
        private decimal number1Field;
        
        private bool number1FieldSpecified;
        
        private decimal number2Field;
        
        private bool number2FieldSpecified;
        
        private decimal number3Field;
        
        private bool number3FieldSpecified;
        
        private decimal number4Field;
        
        private bool number4FieldSpecified;
        
        private System.Nullable<System.DateTime> date1Field;
        
        private bool date1FieldSpecified;
        
        private System.Nullable<System.DateTime> date2Field;
        
        private bool date2FieldSpecified;
        
        private string code1Field;
        
        private string code2Field;
        
        private string code3Field;
        
        private string code4Field;
        
        /// <summary>
        /// The thirty yesNo fields and their flags repeat one pattern. Each pair feeds one YesNo
        /// property, at Orders 72 through 101 in numeric sequence.
        /// </summary>
        private bool yesNo1Field;
        
        private bool yesNo1FieldSpecified;
        
        private bool yesNo2Field;
        
        private bool yesNo2FieldSpecified;
        
        private bool yesNo3Field;
        
        private bool yesNo3FieldSpecified;
        
        private bool yesNo4Field;
        
        private bool yesNo4FieldSpecified;
        
        private bool yesNo5Field;
        
        private bool yesNo5FieldSpecified;
        
        private bool yesNo6Field;
        
        private bool yesNo6FieldSpecified;
        
        private bool yesNo7Field;
        
        private bool yesNo7FieldSpecified;
        
        private bool yesNo8Field;
        
        private bool yesNo8FieldSpecified;
        
        private bool yesNo9Field;
        
        private bool yesNo9FieldSpecified;
        
        private bool yesNo10Field;
        
        private bool yesNo10FieldSpecified;
        
        private bool yesNo11Field;
        
        private bool yesNo11FieldSpecified;
        
        private bool yesNo12Field;
        
        private bool yesNo12FieldSpecified;
        
        private bool yesNo13Field;
        
        private bool yesNo13FieldSpecified;
        
        private bool yesNo14Field;
        
        private bool yesNo14FieldSpecified;
        
        private bool yesNo15Field;
        
        private bool yesNo15FieldSpecified;
        
        private bool yesNo16Field;
        
        private bool yesNo16FieldSpecified;
        
        private bool yesNo17Field;
        
        private bool yesNo17FieldSpecified;
        
        private bool yesNo18Field;
        
        private bool yesNo18FieldSpecified;
        
        private bool yesNo19Field;
        
        private bool yesNo19FieldSpecified;
        
        private bool yesNo20Field;
        
        private bool yesNo20FieldSpecified;
        
        private bool yesNo21Field;
        
        private bool yesNo21FieldSpecified;
        
        private bool yesNo22Field;
        
        private bool yesNo22FieldSpecified;
        
        private bool yesNo23Field;
        
        private bool yesNo23FieldSpecified;
        
        private bool yesNo24Field;
        
        private bool yesNo24FieldSpecified;
        
        private bool yesNo25Field;
        
        private bool yesNo25FieldSpecified;
        
        private bool yesNo26Field;
        
        private bool yesNo26FieldSpecified;
        
        private bool yesNo27Field;
        
        private bool yesNo27FieldSpecified;
        
        private bool yesNo28Field;
        
        private bool yesNo28FieldSpecified;
        
        private bool yesNo29Field;
        
        private bool yesNo29FieldSpecified;
        
        private bool yesNo30Field;
        
        private bool yesNo30FieldSpecified;
        
        private int postRouteField;
        
        private bool postRouteFieldSpecified;
        
        private bool isContactOnlyField;
        
        private bool isContactOnlyFieldSpecified;
        
        private int subjectTypeField;
        
        private bool subjectTypeFieldSpecified;
        
        /// <summary>
        /// Held as a long, like addressNumberField, so it can hold values wider than the int-backed
        /// numbers around it.
        /// </summary>
        private long aANMainSubjectField;
        
        private bool aANMainSubjectFieldSpecified;
        
        private int addressBaseTypeField;
        
        private bool addressBaseTypeFieldSpecified;
        
        private bool hasNoAddressField;
        
        private bool hasNoAddressFieldSpecified;
        
        /// <summary>
        /// Kept as a string, not System.Guid, so the serializer stores whatever text the XML
        /// carries without parsing it as a GUID.
        /// </summary>
        private string guidField;
        
        private string suisseIdField;
        
        private int solvencyProviderIdField;
        
        private bool solvencyProviderIdFieldSpecified;
        
        private string commercialRegisterIdField;
        
        private string solvencyRatingField;
        
        private string solvencyStatusField;
        
        private string solvencyIdField;
        
        private System.Nullable<System.DateTime> solvencyLastCheckDateField;
        
        private bool solvencyLastCheckDateFieldSpecified;
        
        private System.Nullable<System.DateTime> solvencyDataValidUntilField;
        
        private bool solvencyDataValidUntilFieldSpecified;
        
        private bool solvencyFlag1Field;
        
        private bool solvencyFlag1FieldSpecified;
        
        private bool solvencyFlag2Field;
        
        private bool solvencyFlag2FieldSpecified;
        
        private string solvenyAbacusRatingField;
        
        private System.Nullable<System.DateTime> solvencyFreeDateField;
        
        private bool solvencyFreeDateFieldSpecified;
        
        private string solvencyFreeTextField;
        
        private System.Nullable<System.DateTime> addressValidAsOfField;
        
        private bool addressValidAsOfFieldSpecified;
        
        private string enterpriseIdField;
        
        private string enterpriseId2Field;
        
        private string taxIDSwitzerlandField;
        
        private string taxIDEuropeanUnionField;
        
        private string namePrefixField;
        
        private string nameAffixField;
        
        private string houseNumberField;
        
        private int priceNumberDirectSalesField;
        
        private bool priceNumberDirectSalesFieldSpecified;
        
        private int priceNumberAnalysisField;
        
        private bool priceNumberAnalysisFieldSpecified;
        
        private string streetField;
        
        /// <summary>
        /// Holds the nested extended-fields object; null leaves the ExtendedFields element out of
        /// the output.
        /// </summary>
        private ObjectDataType extendedFieldsField;
        
        /// <summary>
        /// Backs the mode attribute, the only member serialized as an XML attribute rather than a
        /// child element. Null omits the attribute.
        /// </summary>
        private string modeField;
        
        /// <summary>
        /// Because the array carries XmlElement, each item is written as its own AddressNote
        /// element directly inside the address element, with no wrapping list element. Order=0 puts
        /// all notes before AddressNumber. On reading, the serializer gathers the repeated
        /// AddressNote elements into this array. Every element member here has an Order value, and
        /// XmlSerializer rejects a type where some elements have Order and others do not, so any
        /// element added later needs one too.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute("AddressNote", Order=0)]
        public AddressNoteComType[] AddressNote {
            get {
                // Returns the stored array itself, so changes a caller makes to its items show up
                // in the next serialization of this object.
                return this.addressNoteField;
            }
            set {
                // Stores the caller's array reference as given, without copying. The caller and
                // this object share the same array afterwards.
                this.addressNoteField = value;
            }
        }
        
        /// <summary>
        /// Written second, after any notes. Example: AddressNumber = 1234 with
        /// AddressNumberSpecified = true writes an AddressNumber element with text 1234. With the
        /// flag left false, nothing is written, even though 1234 is stored.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public long AddressNumber {
            get {
                return this.addressNumberField;
            }
            set {
                // Assigning a value here does not touch addressNumberFieldSpecified. Code that
                // sets AddressNumber must also set AddressNumberSpecified, or the number is
                // silently dropped from the output.
                this.addressNumberField = value;
            }
        }
        
        /// <summary>
        /// XmlIgnore keeps this flag out of the XML. XmlSerializer finds it by the Name plus
        /// Specified convention, consults it before writing AddressNumber, and sets it to true when
        /// it reads an AddressNumber element. Code building an address must set it, and code
        /// reading one should check it before trusting AddressNumber.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AddressNumberSpecified {
            get {
                return this.addressNumberFieldSpecified;
            }
            set {
                this.addressNumberFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Null leaves LastName out, but an empty string still writes an empty LastName element.
        /// Null and empty therefore reach the receiver differently.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string LastName {
            get {
                return this.lastNameField;
            }
            set {
                this.lastNameField = value;
            }
        }
        
        /// <summary>
        /// Written after LastName because its Order is 3, whatever order callers assign the
        /// properties in.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string FirstName {
            get {
                return this.firstNameField;
            }
            set {
                this.firstNameField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string CodeName {
            get {
                return this.codeNameField;
            }
            set {
                this.codeNameField = value;
            }
        }
        
        /// <summary>
        /// Country, ZIP and City are plain strings. This class applies no format or length rule, so
        /// any text a caller sets is sent unchanged.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string Country {
            get {
                return this.countryField;
            }
            set {
                this.countryField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string ZIP {
            get {
                return this.zIPField;
            }
            set {
                this.zIPField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string City {
            get {
                return this.cityField;
            }
            set {
                this.cityField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public string Language {
            get {
                return this.languageField;
            }
            set {
                this.languageField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public string Supplement {
            get {
                return this.supplementField;
            }
            set {
                this.supplementField = value;
            }
        }
        
        /// <summary>
        /// Line1 through Line4 are four independent strings with consecutive Orders 10 to 13.
        /// Nothing here keeps them filled from the top or builds them from the other address parts.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public string Line1 {
            get {
                return this.line1Field;
            }
            set {
                this.line1Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public string Line2 {
            get {
                return this.line2Field;
            }
            set {
                this.line2Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public string Line3 {
            get {
                return this.line3Field;
            }
            set {
                this.line3Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public string Line4 {
            get {
                return this.line4Field;
            }
            set {
                this.line4Field = value;
            }
        }
        
        /// <summary>
        /// SalutationNumberSpecified decides whether this element is written. Example: when
        /// reading, SalutationNumber 0 with the flag false means the input had no such element,
        /// while 0 with the flag true means the input held an explicit 0.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public int SalutationNumber {
            get {
                return this.salutationNumberField;
            }
            set {
                this.salutationNumberField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SalutationNumberSpecified {
            get {
                return this.salutationNumberFieldSpecified;
            }
            set {
                this.salutationNumberFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Uses the same pairing as SalutationNumber at Order 15, so IndustryCode follows it in the
        /// output.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public int IndustryCode {
            get {
                return this.industryCodeField;
            }
            set {
                this.industryCodeField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IndustryCodeSpecified {
            get {
                return this.industryCodeFieldSpecified;
            }
            set {
                this.industryCodeFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// SalutationName is a string, so it does not depend on SalutationNumberSpecified; the two
        /// can be set or left out separately.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public string SalutationName {
            get {
                return this.salutationNameField;
            }
            set {
                this.salutationNameField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public string Title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        /// <summary>
        /// Text, Website, Email and the phone, mobile and fax strings from here through Order 24
        /// are stored and sent exactly as given, with no trimming or validation in this class.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=18)]
        public string Text {
            get {
                return this.textField;
            }
            set {
                this.textField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=19)]
        public string Website {
            get {
                return this.websiteField;
            }
            set {
                this.websiteField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=20)]
        public string Email {
            get {
                return this.emailField;
            }
            set {
                this.emailField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=21)]
        public string Phone1 {
            get {
                return this.phone1Field;
            }
            set {
                this.phone1Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=22)]
        public string Phone2 {
            get {
                return this.phone2Field;
            }
            set {
                this.phone2Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=23)]
        public string Mobile {
            get {
                return this.mobileField;
            }
            set {
                this.mobileField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=24)]
        public string Fax {
            get {
                return this.faxField;
            }
            set {
                this.faxField = value;
            }
        }
        
        /// <summary>
        /// Free1 and Free2 are plain strings placed in the sequence between Fax and FreeDate.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=25)]
        public string Free1 {
            get {
                return this.free1Field;
            }
            set {
                this.free1Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=26)]
        public string Free2 {
            get {
                return this.free2Field;
            }
            set {
                this.free2Field = value;
            }
        }
        
        /// <summary>
        /// DataType="date" makes XmlSerializer write only the calendar day, so any time of day on
        /// the value is dropped on output and reading yields midnight of that day. IsNullable=true
        /// means a null value with FreeDateSpecified true goes out as an element carrying xsi:nil
        /// rather than being left out.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=27)]
        public System.Nullable<System.DateTime> FreeDate {
            get {
                return this.freeDateField;
            }
            set {
                this.freeDateField = value;
            }
        }
        
        /// <summary>
        /// Controls FreeDate only. Setting FreeDate does not set this flag, so both must be
        /// assigned for the date to be written.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FreeDateSpecified {
            get {
                return this.freeDateFieldSpecified;
            }
            set {
                this.freeDateFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// A bool element written as true or false only while InactiveSpecified is true. On input,
        /// XmlSerializer accepts the xs:boolean forms true, false, 1 and 0.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=28)]
        public bool Inactive {
            get {
                return this.inactiveField;
            }
            set {
                this.inactiveField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InactiveSpecified {
            get {
                return this.inactiveFieldSpecified;
            }
            set {
                this.inactiveFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// State sits between the Inactive pair and NumberOfContacts; as a string it needs no flag.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=29)]
        public string State {
            get {
                return this.stateField;
            }
            set {
                this.stateField = value;
            }
        }
        
        /// <summary>
        /// NumberOfContacts is an int carried as a paired value. This class does not keep it in
        /// step with any other member.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=30)]
        public int NumberOfContacts {
            get {
                return this.numberOfContactsField;
            }
            set {
                this.numberOfContactsField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NumberOfContactsSpecified {
            get {
                return this.numberOfContactsFieldSpecified;
            }
            set {
                this.numberOfContactsFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Each bool element from IsOrderProcessingCustomer (Order 31) to IsExternal3 (Order 47)
        /// follows the Inactive pattern. Every flag has its own Specified partner, so changing how
        /// one is sent leaves its neighbours alone.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=31)]
        public bool IsOrderProcessingCustomer {
            get {
                return this.isOrderProcessingCustomerField;
            }
            set {
                this.isOrderProcessingCustomerField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsOrderProcessingCustomerSpecified {
            get {
                return this.isOrderProcessingCustomerFieldSpecified;
            }
            set {
                this.isOrderProcessingCustomerFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Example of the paired flags: IsDebtor = false with IsDebtorSpecified = true writes an
        /// IsDebtor element containing false. The same value with the flag false writes nothing,
        /// which lets the receiver tell an explicit false from an untouched field.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=32)]
        public bool IsDebtor {
            get {
                return this.isDebtorField;
            }
            set {
                this.isDebtorField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsDebtorSpecified {
            get {
                return this.isDebtorFieldSpecified;
            }
            set {
                this.isDebtorFieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=33)]
        public bool IsAccountPayable {
            get {
                return this.isAccountPayableField;
            }
            set {
                this.isAccountPayableField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsAccountPayableSpecified {
            get {
                return this.isAccountPayableFieldSpecified;
            }
            set {
                this.isAccountPayableFieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=34)]
        public bool IsPayrollAddress {
            get {
                return this.isPayrollAddressField;
            }
            set {
                this.isPayrollAddressField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsPayrollAddressSpecified {
            get {
                return this.isPayrollAddressFieldSpecified;
            }
            set {
                this.isPayrollAddressFieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=35)]
        public bool IsHumanResourcesAddress {
            get {
                return this.isHumanResourcesAddressField;
            }
            set {
                this.isHumanResourcesAddressField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsHumanResourcesAddressSpecified {
            get {
                return this.isHumanResourcesAddressFieldSpecified;
            }
            set {
                this.isHumanResourcesAddressFieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=36)]
        public bool NameCodeAvailable {
            get {
                return this.nameCodeAvailableField;
            }
            set {
                this.nameCodeAvailableField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NameCodeAvailableSpecified {
            get {
                return this.nameCodeAvailableFieldSpecified;
            }
            set {
                this.nameCodeAvailableFieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=37)]
        public bool IsInventory {
            get {
                return this.isInventoryField;
            }
            set {
                this.isInventoryField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsInventorySpecified {
            get {
                return this.isInventoryFieldSpecified;
            }
            set {
                this.isInventoryFieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=38)]
        public bool IsPayrollLight {
            get {
                return this.isPayrollLightField;
            }
            set {
                this.isPayrollLightField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsPayrollLightSpecified {
            get {
                return this.isPayrollLightFieldSpecified;
            }
            set {
                this.isPayrollLightFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// IsWorX is used as it stands; it is one more flag pair at Order 39, with no special
        /// handling.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=39)]
        public bool IsWorX {
            get {
                return this.isWorXField;
            }
            set {
                this.isWorXField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsWorXSpecified {
            get {
                return this.isWorXFieldSpecified;
            }
            set {
                this.isWorXFieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=40)]
        public bool IsEPay {
            get {
                return this.isEPayField;
            }
            set {
                this.isEPayField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsEPaySpecified {
            get {
                return this.isEPayFieldSpecified;
            }
            set {
                this.isEPayFieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=41)]
        public bool IsProject {
            get {
                return this.isProjectField;
            }
            set {
                this.isProjectField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsProjectSpecified {
            get {
                return this.isProjectFieldSpecified;
            }
            set {
                this.isProjectFieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=42)]
        public bool IsAbaShop {
            get {
                return this.isAbaShopField;
            }
            set {
                this.isAbaShopField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsAbaShopSpecified {
            get {
                return this.isAbaShopFieldSpecified;
            }
            set {
                this.isAbaShopFieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=43)]
        public bool IsGeneralLedgerAddress {
            get {
                return this.isGeneralLedgerAddressField;
            }
            set {
                this.isGeneralLedgerAddressField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsGeneralLedgerAddressSpecified {
            get {
                return this.isGeneralLedgerAddressFieldSpecified;
            }
            set {
                this.isGeneralLedgerAddressFieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=44)]
        public bool IsSCMAddress {
            get {
                return this.isSCMAddressField;
            }
            set {
                this.isSCMAddressField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsSCMAddressSpecified {
            get {
                return this.isSCMAddressFieldSpecified;
            }
            set {
                this.isSCMAddressFieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=45)]
        public bool IsExternal1 {
            get {
                return this.isExternal1Field;
            }
            set {
                this.isExternal1Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsExternal1Specified {
            get {
                return this.isExternal1FieldSpecified;
            }
            set {
                this.isExternal1FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=46)]
        public bool IsExternal2 {
            get {
                return this.isExternal2Field;
            }
            set {
                this.isExternal2Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsExternal2Specified {
            get {
                return this.isExternal2FieldSpecified;
            }
            set {
                this.isExternal2FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=47)]
        public bool IsExternal3 {
            get {
                return this.isExternal3Field;
            }
            set {
                this.isExternal3Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsExternal3Specified {
            get {
                return this.isExternal3FieldSpecified;
            }
            set {
                this.isExternal3FieldSpecified = value;
            }
        }
        
        /// <summary>
        /// IsNullable=true without DataType, so the value keeps its time of day on output. The zone
        /// suffix written depends on the DateTime's Kind. Null with ModificationDateSpecified true
        /// is written as an xsi:nil element.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=48)]
        public System.Nullable<System.DateTime> ModificationDate {
            get {
                return this.modificationDateField;
            }
            set {
                this.modificationDateField = value;
            }
        }
        
        /// <summary>
        /// Gates ModificationDate as the other flags gate their values. Set it alongside a non-null
        /// date, or leave it false to send no element.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ModificationDateSpecified {
            get {
                return this.modificationDateFieldSpecified;
            }
            set {
                this.modificationDateFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// ModifiedBy is an int, paired with ModifiedBySpecified like the other numeric values.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=49)]
        public int ModifiedBy {
            get {
                return this.modifiedByField;
            }
            set {
                this.modifiedByField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ModifiedBySpecified {
            get {
                return this.modifiedByFieldSpecified;
            }
            set {
                this.modifiedByFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// EntryDate follows the same rules as ModificationDate and comes two elements later, after
        /// ModifiedBy.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=50)]
        public System.Nullable<System.DateTime> EntryDate {
            get {
                return this.entryDateField;
            }
            set {
                this.entryDateField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EntryDateSpecified {
            get {
                return this.entryDateFieldSpecified;
            }
            set {
                this.entryDateFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// EnteredBy mirrors ModifiedBy and is the last member before the text fields.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=51)]
        public int EnteredBy {
            get {
                return this.enteredByField;
            }
            set {
                this.enteredByField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EnteredBySpecified {
            get {
                return this.enteredByFieldSpecified;
            }
            set {
                this.enteredByFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// TextField1 through TextField4 and InfoField1 through InfoField6 are ten plain strings at
        /// Orders 52 to 61. Each is omitted when null.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=52)]
        public string TextField1 {
            get {
                return this.textField1Field;
            }
            set {
                this.textField1Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=53)]
        public string TextField2 {
            get {
                return this.textField2Field;
            }
            set {
                this.textField2Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=54)]
        public string TextField3 {
            get {
                return this.textField3Field;
            }
            set {
                this.textField3Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=55)]
        public string TextField4 {
            get {
                return this.textField4Field;
            }
            set {
                this.textField4Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=56)]
        public string InfoField1 {
            get {
                return this.infoField1Field;
            }
            set {
                this.infoField1Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=57)]
        public string InfoField2 {
            get {
                return this.infoField2Field;
            }
            set {
                this.infoField2Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=58)]
        public string InfoField3 {
            get {
                return this.infoField3Field;
            }
            set {
                this.infoField3Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=59)]
        public string InfoField4 {
            get {
                return this.infoField4Field;
            }
            set {
                this.infoField4Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=60)]
        public string InfoField5 {
            get {
                return this.infoField5Field;
            }
            set {
                this.infoField5Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=61)]
        public string InfoField6 {
            get {
                return this.infoField6Field;
            }
            set {
                this.infoField6Field = value;
            }
        }
        
        /// <summary>
        /// Decimal values keep their scale in the XML. Example: Number1 = 12.50m with
        /// Number1Specified = true writes 12.50, since decimal keeps trailing zeros; a set value
        /// with the flag false writes nothing.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=62)]
        public decimal Number1 {
            get {
                return this.number1Field;
            }
            set {
                this.number1Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Number1Specified {
            get {
                return this.number1FieldSpecified;
            }
            set {
                this.number1FieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Number2 through Number4 repeat Number1's pairing at Orders 63 to 65.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=63)]
        public decimal Number2 {
            get {
                return this.number2Field;
            }
            set {
                this.number2Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Number2Specified {
            get {
                return this.number2FieldSpecified;
            }
            set {
                this.number2FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=64)]
        public decimal Number3 {
            get {
                return this.number3Field;
            }
            set {
                this.number3Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Number3Specified {
            get {
                return this.number3FieldSpecified;
            }
            set {
                this.number3FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=65)]
        public decimal Number4 {
            get {
                return this.number4Field;
            }
            set {
                this.number4Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Number4Specified {
            get {
                return this.number4FieldSpecified;
            }
            set {
                this.number4FieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Date1 and Date2 follow FreeDate's rules: only the date part is written, and null becomes
        /// xsi:nil when the Specified flag is true.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=66)]
        public System.Nullable<System.DateTime> Date1 {
            get {
                return this.date1Field;
            }
            set {
                this.date1Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Date1Specified {
            get {
                return this.date1FieldSpecified;
            }
            set {
                this.date1FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=67)]
        public System.Nullable<System.DateTime> Date2 {
            get {
                return this.date2Field;
            }
            set {
                this.date2Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Date2Specified {
            get {
                return this.date2FieldSpecified;
            }
            set {
                this.date2FieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Code1 through Code4 are strings at Orders 68 to 71, between the two dates and the YesNo
        /// block.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=68)]
        public string Code1 {
            get {
                return this.code1Field;
            }
            set {
                this.code1Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=69)]
        public string Code2 {
            get {
                return this.code2Field;
            }
            set {
                this.code2Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=70)]
        public string Code3 {
            get {
                return this.code3Field;
            }
            set {
                this.code3Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=71)]
        public string Code4 {
            get {
                return this.code4Field;
            }
            set {
                this.code4Field = value;
            }
        }
        
        /// <summary>
        /// First of thirty identical bool pairs, where YesNo n has Order 71 plus n: YesNo1 is 72
        /// and YesNo30 is 101. A member added among them needs an Order value that puts it where it
        /// belongs in that run.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=72)]
        public bool YesNo1 {
            get {
                return this.yesNo1Field;
            }
            set {
                this.yesNo1Field = value;
            }
        }
        
        /// <summary>
        /// Gates only YesNo1 and is never written as an element itself; the other YesNo flags work
        /// the same way for their own values.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YesNo1Specified {
            get {
                return this.yesNo1FieldSpecified;
            }
            set {
                this.yesNo1FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=73)]
        public bool YesNo2 {
            get {
                return this.yesNo2Field;
            }
            set {
                this.yesNo2Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YesNo2Specified {
            get {
                return this.yesNo2FieldSpecified;
            }
            set {
                this.yesNo2FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=74)]
        public bool YesNo3 {
            get {
                return this.yesNo3Field;
            }
            set {
                this.yesNo3Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YesNo3Specified {
            get {
                return this.yesNo3FieldSpecified;
            }
            set {
                this.yesNo3FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=75)]
        public bool YesNo4 {
            get {
                return this.yesNo4Field;
            }
            set {
                this.yesNo4Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YesNo4Specified {
            get {
                return this.yesNo4FieldSpecified;
            }
            set {
                this.yesNo4FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=76)]
        public bool YesNo5 {
            get {
                return this.yesNo5Field;
            }
            set {
                this.yesNo5Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YesNo5Specified {
            get {
                return this.yesNo5FieldSpecified;
            }
            set {
                this.yesNo5FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=77)]
        public bool YesNo6 {
            get {
                return this.yesNo6Field;
            }
            set {
                this.yesNo6Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YesNo6Specified {
            get {
                return this.yesNo6FieldSpecified;
            }
            set {
                this.yesNo6FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=78)]
        public bool YesNo7 {
            get {
                return this.yesNo7Field;
            }
            set {
                this.yesNo7Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YesNo7Specified {
            get {
                return this.yesNo7FieldSpecified;
            }
            set {
                this.yesNo7FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=79)]
        public bool YesNo8 {
            get {
                return this.yesNo8Field;
            }
            set {
                this.yesNo8Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YesNo8Specified {
            get {
                return this.yesNo8FieldSpecified;
            }
            set {
                this.yesNo8FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=80)]
        public bool YesNo9 {
            get {
                return this.yesNo9Field;
            }
            set {
                this.yesNo9Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YesNo9Specified {
            get {
                return this.yesNo9FieldSpecified;
            }
            set {
                this.yesNo9FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=81)]
        public bool YesNo10 {
            get {
                return this.yesNo10Field;
            }
            set {
                this.yesNo10Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YesNo10Specified {
            get {
                return this.yesNo10FieldSpecified;
            }
            set {
                this.yesNo10FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=82)]
        public bool YesNo11 {
            get {
                return this.yesNo11Field;
            }
            set {
                this.yesNo11Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YesNo11Specified {
            get {
                return this.yesNo11FieldSpecified;
            }
            set {
                this.yesNo11FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=83)]
        public bool YesNo12 {
            get {
                return this.yesNo12Field;
            }
            set {
                this.yesNo12Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YesNo12Specified {
            get {
                return this.yesNo12FieldSpecified;
            }
            set {
                this.yesNo12FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=84)]
        public bool YesNo13 {
            get {
                return this.yesNo13Field;
            }
            set {
                this.yesNo13Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YesNo13Specified {
            get {
                return this.yesNo13FieldSpecified;
            }
            set {
                this.yesNo13FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=85)]
        public bool YesNo14 {
            get {
                return this.yesNo14Field;
            }
            set {
                this.yesNo14Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YesNo14Specified {
            get {
                return this.yesNo14FieldSpecified;
            }
            set {
                this.yesNo14FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=86)]
        public bool YesNo15 {
            get {
                return this.yesNo15Field;
            }
            set {
                this.yesNo15Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YesNo15Specified {
            get {
                return this.yesNo15FieldSpecified;
            }
            set {
                this.yesNo15FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=87)]
        public bool YesNo16 {
            get {
                return this.yesNo16Field;
            }
            set {
                this.yesNo16Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YesNo16Specified {
            get {
                return this.yesNo16FieldSpecified;
            }
            set {
                this.yesNo16FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=88)]
        public bool YesNo17 {
            get {
                return this.yesNo17Field;
            }
            set {
                this.yesNo17Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YesNo17Specified {
            get {
                return this.yesNo17FieldSpecified;
            }
            set {
                this.yesNo17FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=89)]
        public bool YesNo18 {
            get {
                return this.yesNo18Field;
            }
            set {
                this.yesNo18Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YesNo18Specified {
            get {
                return this.yesNo18FieldSpecified;
            }
            set {
                this.yesNo18FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=90)]
        public bool YesNo19 {
            get {
                return this.yesNo19Field;
            }
            set {
                this.yesNo19Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YesNo19Specified {
            get {
                return this.yesNo19FieldSpecified;
            }
            set {
                this.yesNo19FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=91)]
        public bool YesNo20 {
            get {
                return this.yesNo20Field;
            }
            set {
                this.yesNo20Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YesNo20Specified {
            get {
                return this.yesNo20FieldSpecified;
            }
            set {
                this.yesNo20FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=92)]
        public bool YesNo21 {
            get {
                return this.yesNo21Field;
            }
            set {
                this.yesNo21Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YesNo21Specified {
            get {
                return this.yesNo21FieldSpecified;
            }
            set {
                this.yesNo21FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=93)]
        public bool YesNo22 {
            get {
                return this.yesNo22Field;
            }
            set {
                this.yesNo22Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YesNo22Specified {
            get {
                return this.yesNo22FieldSpecified;
            }
            set {
                this.yesNo22FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=94)]
        public bool YesNo23 {
            get {
                return this.yesNo23Field;
            }
            set {
                this.yesNo23Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YesNo23Specified {
            get {
                return this.yesNo23FieldSpecified;
            }
            set {
                this.yesNo23FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=95)]
        public bool YesNo24 {
            get {
                return this.yesNo24Field;
            }
            set {
                this.yesNo24Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YesNo24Specified {
            get {
                return this.yesNo24FieldSpecified;
            }
            set {
                this.yesNo24FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=96)]
        public bool YesNo25 {
            get {
                return this.yesNo25Field;
            }
            set {
                this.yesNo25Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YesNo25Specified {
            get {
                return this.yesNo25FieldSpecified;
            }
            set {
                this.yesNo25FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=97)]
        public bool YesNo26 {
            get {
                return this.yesNo26Field;
            }
            set {
                this.yesNo26Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YesNo26Specified {
            get {
                return this.yesNo26FieldSpecified;
            }
            set {
                this.yesNo26FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=98)]
        public bool YesNo27 {
            get {
                return this.yesNo27Field;
            }
            set {
                this.yesNo27Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YesNo27Specified {
            get {
                return this.yesNo27FieldSpecified;
            }
            set {
                this.yesNo27FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=99)]
        public bool YesNo28 {
            get {
                return this.yesNo28Field;
            }
            set {
                this.yesNo28Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YesNo28Specified {
            get {
                return this.yesNo28FieldSpecified;
            }
            set {
                this.yesNo28FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=100)]
        public bool YesNo29 {
            get {
                return this.yesNo29Field;
            }
            set {
                this.yesNo29Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YesNo29Specified {
            get {
                return this.yesNo29FieldSpecified;
            }
            set {
                this.yesNo29FieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Last of the YesNo block at Order 101; the numbered sequence continues with PostRoute at
        /// 102.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=101)]
        public bool YesNo30 {
            get {
                return this.yesNo30Field;
            }
            set {
                this.yesNo30Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YesNo30Specified {
            get {
                return this.yesNo30FieldSpecified;
            }
            set {
                this.yesNo30FieldSpecified = value;
            }
        }
        
        /// <summary>
        /// PostRoute is an int paired with PostRouteSpecified, so an unset 0 stays out of the
        /// output.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=102)]
        public int PostRoute {
            get {
                return this.postRouteField;
            }
            set {
                this.postRouteField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PostRouteSpecified {
            get {
                return this.postRouteFieldSpecified;
            }
            set {
                this.postRouteFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// IsContactOnly is a flag pair like the Is... flags above, but placed at Order 103 after
        /// PostRoute.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=103)]
        public bool IsContactOnly {
            get {
                return this.isContactOnlyField;
            }
            set {
                this.isContactOnlyField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsContactOnlySpecified {
            get {
                return this.isContactOnlyFieldSpecified;
            }
            set {
                this.isContactOnlyFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// SubjectType is stored as a raw int. This class maps it to no enum and checks no range,
        /// so any int a caller sets is sent.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=104)]
        public int SubjectType {
            get {
                return this.subjectTypeField;
            }
            set {
                this.subjectTypeField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SubjectTypeSpecified {
            get {
                return this.subjectTypeFieldSpecified;
            }
            set {
                this.subjectTypeFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// AANMainSubject is used as it stands: a long paired with its Specified flag at Order 105.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=105)]
        public long AANMainSubject {
            get {
                return this.aANMainSubjectField;
            }
            set {
                this.aANMainSubjectField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AANMainSubjectSpecified {
            get {
                return this.aANMainSubjectFieldSpecified;
            }
            set {
                this.aANMainSubjectFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// AddressBaseType is another raw int, with no mapping or range check here, sent only while
        /// AddressBaseTypeSpecified is true.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=106)]
        public int AddressBaseType {
            get {
                return this.addressBaseTypeField;
            }
            set {
                this.addressBaseTypeField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AddressBaseTypeSpecified {
            get {
                return this.addressBaseTypeFieldSpecified;
            }
            set {
                this.addressBaseTypeFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// HasNoAddress is a flag pair; this class does not tie it to whether the address line,
        /// street or city strings are filled.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=107)]
        public bool HasNoAddress {
            get {
                return this.hasNoAddressField;
            }
            set {
                this.hasNoAddressField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HasNoAddressSpecified {
            get {
                return this.hasNoAddressFieldSpecified;
            }
            set {
                this.hasNoAddressFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Guid holds text, not a System.Guid, so a malformed value passes through this class
        /// unchanged in both directions.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=108)]
        public string Guid {
            get {
                return this.guidField;
            }
            set {
                this.guidField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=109)]
        public string SuisseId {
            get {
                return this.suisseIdField;
            }
            set {
                this.suisseIdField = value;
            }
        }
        
        /// <summary>
        /// SolvencyProviderId is the only int in the solvency group; the ids, rating and status
        /// after it are strings with no Specified flag.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=110)]
        public int SolvencyProviderId {
            get {
                return this.solvencyProviderIdField;
            }
            set {
                this.solvencyProviderIdField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SolvencyProviderIdSpecified {
            get {
                return this.solvencyProviderIdFieldSpecified;
            }
            set {
                this.solvencyProviderIdFieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=111)]
        public string CommercialRegisterId {
            get {
                return this.commercialRegisterIdField;
            }
            set {
                this.commercialRegisterIdField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=112)]
        public string SolvencyRating {
            get {
                return this.solvencyRatingField;
            }
            set {
                this.solvencyRatingField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=113)]
        public string SolvencyStatus {
            get {
                return this.solvencyStatusField;
            }
            set {
                this.solvencyStatusField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=114)]
        public string SolvencyId {
            get {
                return this.solvencyIdField;
            }
            set {
                this.solvencyIdField = value;
            }
        }
        
        /// <summary>
        /// SolvencyLastCheckDate, SolvencyDataValidUntil and SolvencyFreeDate are date-only
        /// nullable values. Each writes just the calendar day and uses xsi:nil for null when its
        /// flag is set.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=115)]
        public System.Nullable<System.DateTime> SolvencyLastCheckDate {
            get {
                return this.solvencyLastCheckDateField;
            }
            set {
                this.solvencyLastCheckDateField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SolvencyLastCheckDateSpecified {
            get {
                return this.solvencyLastCheckDateFieldSpecified;
            }
            set {
                this.solvencyLastCheckDateFieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=116)]
        public System.Nullable<System.DateTime> SolvencyDataValidUntil {
            get {
                return this.solvencyDataValidUntilField;
            }
            set {
                this.solvencyDataValidUntilField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SolvencyDataValidUntilSpecified {
            get {
                return this.solvencyDataValidUntilFieldSpecified;
            }
            set {
                this.solvencyDataValidUntilFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// SolvencyFlag1 and SolvencyFlag2 are ordinary bool pairs at Orders 117 and 118.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=117)]
        public bool SolvencyFlag1 {
            get {
                return this.solvencyFlag1Field;
            }
            set {
                this.solvencyFlag1Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SolvencyFlag1Specified {
            get {
                return this.solvencyFlag1FieldSpecified;
            }
            set {
                this.solvencyFlag1FieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=118)]
        public bool SolvencyFlag2 {
            get {
                return this.solvencyFlag2Field;
            }
            set {
                this.solvencyFlag2Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SolvencyFlag2Specified {
            get {
                return this.solvencyFlag2FieldSpecified;
            }
            set {
                this.solvencyFlag2FieldSpecified = value;
            }
        }
        
        /// <summary>
        /// SolvenyAbacusRating is used as it stands; the element name comes from the property name,
        /// so renaming it would change the XML element.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=119)]
        public string SolvenyAbacusRating {
            get {
                return this.solvenyAbacusRatingField;
            }
            set {
                this.solvenyAbacusRatingField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=120)]
        public System.Nullable<System.DateTime> SolvencyFreeDate {
            get {
                return this.solvencyFreeDateField;
            }
            set {
                this.solvencyFreeDateField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SolvencyFreeDateSpecified {
            get {
                return this.solvencyFreeDateFieldSpecified;
            }
            set {
                this.solvencyFreeDateFieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=121)]
        public string SolvencyFreeText {
            get {
                return this.solvencyFreeTextField;
            }
            set {
                this.solvencyFreeTextField = value;
            }
        }
        
        /// <summary>
        /// AddressValidAsOf is also date-only and nullable, with its own Specified flag at Order
        /// 122.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=122)]
        public System.Nullable<System.DateTime> AddressValidAsOf {
            get {
                return this.addressValidAsOfField;
            }
            set {
                this.addressValidAsOfField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AddressValidAsOfSpecified {
            get {
                return this.addressValidAsOfFieldSpecified;
            }
            set {
                this.addressValidAsOfFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// EnterpriseId, EnterpriseId2 and the two tax id strings at Orders 123 to 126 are sent as
        /// given, with no format check here.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=123)]
        public string EnterpriseId {
            get {
                return this.enterpriseIdField;
            }
            set {
                this.enterpriseIdField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=124)]
        public string EnterpriseId2 {
            get {
                return this.enterpriseId2Field;
            }
            set {
                this.enterpriseId2Field = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=125)]
        public string TaxIDSwitzerland {
            get {
                return this.taxIDSwitzerlandField;
            }
            set {
                this.taxIDSwitzerlandField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=126)]
        public string TaxIDEuropeanUnion {
            get {
                return this.taxIDEuropeanUnionField;
            }
            set {
                this.taxIDEuropeanUnionField = value;
            }
        }
        
        /// <summary>
        /// NamePrefix and NameAffix are plain strings kept apart from FirstName and LastName;
        /// nothing here merges them.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=127)]
        public string NamePrefix {
            get {
                return this.namePrefixField;
            }
            set {
                this.namePrefixField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=128)]
        public string NameAffix {
            get {
                return this.nameAffixField;
            }
            set {
                this.nameAffixField = value;
            }
        }
        
        /// <summary>
        /// HouseNumber is a string, so values that are not purely numeric are kept as typed.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=129)]
        public string HouseNumber {
            get {
                return this.houseNumberField;
            }
            set {
                this.houseNumberField = value;
            }
        }
        
        /// <summary>
        /// PriceNumberDirectSales and PriceNumberAnalysis are int pairs at Orders 130 and 131, each
        /// needing its flag set to be sent.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=130)]
        public int PriceNumberDirectSales {
            get {
                return this.priceNumberDirectSalesField;
            }
            set {
                this.priceNumberDirectSalesField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PriceNumberDirectSalesSpecified {
            get {
                return this.priceNumberDirectSalesFieldSpecified;
            }
            set {
                this.priceNumberDirectSalesFieldSpecified = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=131)]
        public int PriceNumberAnalysis {
            get {
                return this.priceNumberAnalysisField;
            }
            set {
                this.priceNumberAnalysisField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PriceNumberAnalysisSpecified {
            get {
                return this.priceNumberAnalysisFieldSpecified;
            }
            set {
                this.priceNumberAnalysisFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Street is a plain string at Order 132, separate from HouseNumber and from Line1 through
        /// Line4.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=132)]
        public string Street {
            get {
                return this.streetField;
            }
            set {
                this.streetField = value;
            }
        }
        
        /// <summary>
        /// Last child element, at Order 133. The nested object is serialized by its own type's
        /// attributes, and null omits it.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=133)]
        public ObjectDataType ExtendedFields {
            get {
                return this.extendedFieldsField;
            }
            set {
                this.extendedFieldsField = value;
            }
        }
        
        /// <summary>
        /// Written as an attribute on the address element itself, so it takes no Order and its
        /// place among the child elements does not matter. The lowercase property name is used
        /// directly as the attribute name.
        /// </summary>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string mode {
            get {
                return this.modeField;
            }
            set {
                // Stores whatever string is given; the class restricts mode to no fixed set of
                // values.
                this.modeField = value;
            }
        }
    }
}
