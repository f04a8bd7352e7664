/*
 * Maps raw database column names to readable field names and back. A fixed table drives every
 * lookup. TranslateToUsername goes from column name to field name and TranslateToColumnName goes
 * the other way. Both hand the input back unchanged when the table has no match, so unknown
 * columns still pass through with their own names. The two list methods return copies of the
 * table's sides, for callers that need the full sets of names.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace AddressProvider.CobraAddressProvider
{
  /// <summary>
  /// Holds no state except its own mapping table, so each instance is independent and cheap to
  /// create. SearchMaskViewModel builds a fresh one each time it fills its column list.
  /// </summary>
  internal class Translator
  {
    /// <summary>
    /// Table whose keys are database column names and whose values are the names shown to the user
    /// or used further on. It is an instance field, so each Translator gets its own copy. The
    /// collection initializer calls Add for every pair, so a repeated key would throw an
    /// ArgumentException when the Translator is constructed, not at lookup time. Keys are compared
    /// with the default case-sensitive string comparer, so "city0" does not match "CITY0". Some
    /// entries map a name to itself, such as "GUID" to "GUID".
    /// </summary>
    private readonly Dictionary<string, string> translator = new Dictionary<string, string>
                                                             {
                                                               {"DEPARTMENT0", "Department"},
                                                               {"DATE3", "updatedDate"},
                                                               {"TOPERSON0", "SalutationShort"},
                                                               {"SALUTATION1", "title_privat"},
                                                               {"TEXT9", "identification_number"},
                                                               {"NOTES0", "comment"},
                                                               {"TEXT24", "adviser"},
                                                               {"DATE1", "adviser_since"},
                                                               {"TEXT25", "adviserstatus"},
                                                               {"BANKCODE1", "BLZ"},
                                                               {"TEXT3", "branch"},
                                                               {"SALUTATION0", "Salutation"},
                                                               {"COUNTRY1", "federal_state"},
                                                               {"DATECREATE", "Published"},
                                                               {"DATEMODIFIED", "dateModified"},
                                                               {"DUPIDENT", "dubIdent"},
                                                               {"TEXT21", "EGUStID"},
                                                               {"OWNER", "owner"},
                                                               {"YESNO12", "invitation_eventFair"},
                                                               {"YESNO9", "invitation_traidFair"},
                                                               {"YESNO13", "invitation_inHouse_exhibition"},
                                                               {"YESNO7", "invitation_event"},
                                                               {"EMAIL1", "EmailPrivat"},
                                                               {"EMAIL0", "EmailBusinessDirect"},
                                                               {"EMAIL2", "EmailBusinessCentral"},
                                                               {"TEXT12", "frequency"},
                                                               {"COMPANY1", "CompanyName"},
                                                               {"COMPANY2", "CompanyName2"},
                                                               {"COMPANY3", "company3"},
                                                               {"COMPANY4", "company4"},
                                                               {"TEXT23", "company_size"},
                                                               {"CALCULATE1", "forecast"},
                                                               {"TEXT37", "sector"},
                                                               {"BIRTHDAY0", "BirthDate"},
                                                               {"YESNO11", "birthday_card"},
                                                               {"GECITY0", "GEORT"},
                                                               {"CALCULATE3", "expected_sales_calculate"},
                                                               {"GEZIP0", "GEPLZ"},
                                                               {"USERGROUP", "group"},
                                                               {"USERGROUPA", "group2"},
                                                               {"USERGROUPB", "group3"},
                                                               {"USERGROUPC", "group4"},
                                                               {"USERGROUPD", "group5"},
                                                               {"USERGROUPE", "group6"},
                                                               {"USERGROUPF", "group7"},
                                                               {"USERGROUPG", "group8"},
                                                               {"USERGROUPH", "group9"},
                                                               {"USERGROUPI", "group10"},
                                                               {"USERGROUPJ", "group11"},
                                                               {"USERGROUPK", "group12"},
                                                               {"USERGROUPL", "group13"},
                                                               {"USERGROUPM", "group14"},
                                                               {"USERGROUPN", "group15"},
                                                               {"USERGROUPO", "group16"},
                                                               {"USERGROUPP", "group17"},
                                                               {"USERGROUPQ", "group18"},
                                                               {"USERGROUPR", "group19"},
                                                               {"USERGROUPS", "group20"},
                                                               {"GUID", "GUID"},
                                                               {"MAINSUBMARK", "mainSubMark"},
                                                               {"ID", "Id"},
                                                               {"YESNO1", "info_too_product_1"},
                                                               {"YESNO3", "info_too_product_2"},
                                                               {"YESNO4", "info_too_product_3"},
                                                               {"YESNO5", "info_too_product_4"},
                                                               {"YESNO8", "info_too_product_5"},
                                                               {"YESNO21", "isAcademic"},
                                                               {"ISMANDANT", "isClient"},
                                                               {"ISPALM", "isPalmAdresse"},
                                                               {"YESNO22", "isSeminarRoom"},
                                                               {"TEXT7", "annual_sales"},
                                                               {"YESNO25", "no_calls"},
                                                               {"YESNO23", "no_letters"},
                                                               {"YESNO24", "no_emails"},
                                                               {"TEXT4", "classification"},
                                                               {"KONTO0", "account"},
                                                               {"TEXT18", "account_holder"},
                                                               {"TEXT32", "credit_institution"},
                                                               {"TEXT1", "customersart"},
                                                               {"TEXT2", "PhoneCustom1"},
                                                               {"COUNTRY0", "CountryCode"},
                                                               {"COUNTRY2", "country_privat"},
                                                               {"TEXT43", "Lead_resource"},
                                                               {"YESNO6", "mailing_distributor"},
                                                               {"MANDANT", "client"},
                                                               {"TEXT6", "trade_fair"},
                                                               {"MOBILEPHONE0", "MobileBusiness"},
                                                               {"MOBILEPHONE1", "MobilPrivat"},
                                                               {"LASTNAME0", "LastName"},
                                                               {"LASTNAME1", "lastname_privat"},
                                                               {"TEXT5", "newsletter"},
                                                               {"NOTESRTF1", "notes"},
                                                               {"CITY0", "City"},
                                                               {"CITY1", "city_privat"},
                                                               {"CITY2", "district"},
                                                               {"DOCUMENTREF1", "particulars"},
                                                               {"CREATEDBY", "createBy"},
                                                               {"MODIFIEDBY", "modifiedBy"},
                                                               {"ZIP0", "Zip"},
                                                               {"ZIP1", "ZIP_privat"},
                                                               {"POSITION0", "Position"},
                                                               {"POSTBOX0", "PostOfficeBox"},
                                                               {"POSTBOX1", "postbox_privat"},
                                                               {"NUMBER1", "potential"},
                                                               {"POSTBOXZIP0", "PostOfficeBoxZip"},
                                                               {"POSTBOXZIP1", "postbox_ZIP_privat"},
                                                               {"YESNO19", "press_card"},
                                                               {"TEXT33", "priority"},
                                                               {"PRIVATEFLAG", "privat2"},
                                                               {"PRIVATEMARK", "PrivatMark"},
                                                               {"YESNO14", "product1"},
                                                               {"YESNO15", "product2"},
                                                               {"YESNO16", "product3"},
                                                               {"YESNO17", "product4"},
                                                               {"YESNO18", "product5"},
                                                               {"YESNO2", "reference"},
                                                               {"DATE2", "reference_since"},
                                                               {"CALCULATE2", "serviceSale"},
                                                               {"SKYPE1", "skype"},
                                                               {"STATE0", "Country"},
                                                               {"STATE1", "state_privat"},
                                                               {"YESNO20", "status"},
                                                               {"STREET0", "Street"},
                                                               {"STREET1", "street_privat"},
                                                               {"SYMBOL0", "symbol"},
                                                               {"SYMBOL1", "symbol1"},
                                                               {"FAX0", "FaxBusinessCentral"},
                                                               {"FAX1", "FaxPrivat"},
                                                               {"PHONE0", "PhoneBusinessCentral"},
                                                               {"DIRECTPHONE0", "PhoneBusinessDirect"},
                                                               {"PRIVATEPHONE1", "PhonePrivat1"},
                                                               {"TITLE0", "Title"},
                                                               {"TITLE1", "title1_privat"},
                                                               {"TURNOVER2", "sales"},
                                                               {"TURNOVER3", "expected_sales"},
                                                               {"TURNOVER1", "sales_previous_year"},
                                                               {"MAINID", "vNummer"},
                                                               {"FIRSTNAME0", "FirstName"},
                                                               {"FIRSTNAME1", "firstname_privat"},
                                                               {"TEXT11", "warnfeld"},
                                                               {"INTERNET0", "HomepageBusiness"},
                                                               {"INTERNET1", "website_privat"},
                                                               {"YESNO10", "christmas_card"},
                                                               {"TEXT10", "payment_method"},
                                                               {"TEXT8", "journals"},
                                                               {"ZUSTELLCITY", "DeliverCity"},
                                                               {"ZUSTELLZIP", "DeliverZip"},
                                                               {"ZUSTELLSTREET", "DeliverStreet"},
                                                               {"CUSTOMERNUMBER0", "companyNumber"},
                                                               {"DATETIME0", "dateTime0"},
                                                               {"EMAIL3", "email3"},
                                                               {"EMAIL4", "email4"},
                                                               {"EMAIL5", "email5"},
                                                               {"EMAIL6", "email6"},
                                                               {"EMAIL7", "email7"},
                                                               {"EMAIL8", "email8"},
                                                               {"EMAIL9", "email9"},
                                                               {"EMAIL10", "email10"},
                                                               {"EMAIL11", "email11"},
                                                               {"FAKTURN0", "fakturn0"},
                                                               {"NEXTPRESENTATION0", "nextPresentation0"},
                                                               {"NUMBER2", "number2"},
                                                               {"PHONE1", "PhoneCustom"},
                                                               {"PRIVATEPHONE0", "PhonePrivat"},
                                                               {"SOURCE0", "source0"},
                                                               {"TEXT0", "text0"}
                                                             };

    /// <summary>
    /// Forward lookup from a column's ColumnName to its mapped name. For a column named "CITY0" it
    /// returns "City". For a column named "FOO", which is not in the table, it returns "FOO". The
    /// result is therefore never null when the column has a name, so callers can use it directly as
    /// a label or key.
    /// </summary>
    public string TranslateToUsername(DataColumn column)
    {
      // The ContainsKey test comes first because the indexer throws KeyNotFoundException for a
      // missing key. The fallback keeps unmapped columns usable under their raw names.
      return !translator.ContainsKey(column.ColumnName) ? column.ColumnName : translator[column.ColumnName];
    }

    /// <summary>
    /// Reverse lookup from a mapped name back to the column name, found by a linear scan over the
    /// whole table, since the dictionary is keyed only by column name. "City" yields "CITY0" and
    /// "PhoneCustom" yields "PHONE1". A name not found among the values, such as "Unknown", comes
    /// back unchanged. That mirrors TranslateToUsername, so an unmapped name survives a round trip
    /// either way.
    /// </summary>
    public string TranslateToColumnName(string value)
    {
      // Walks the pairs in the dictionary's enumeration order. If two keys ever held the same
      // value, the first pair met in that order would decide the result.
      foreach (var item in translator)
      {
        // Plain == on strings is an ordinal, case-sensitive comparison. "city" therefore does not
        // find "CITY0" and is returned as given.
        if (item.Value == value)
        {
          return item.Key;
        }
      }

      // No pair matched, so the input itself is treated as the column name.
      return value;
    }

    /// <summary>
    /// Returns every column name in the table as a new list. ToList copies the keys, so changing
    /// the returned list leaves the table untouched.
    /// </summary>
    public List<string> ListOffKeys()
    {
      return translator.Keys.ToList();
    }

    /// <summary>
    /// Returns every mapped name as a new list, copied in the same way as ListOffKeys. Dictionary
    /// enumerates Keys and Values in corresponding order, so index i of this list is the mapped
    /// name for index i of ListOffKeys, as long as both come from the same instance.
    /// </summary>
    public List<string> ListOffValues()
    {
      return translator.Values.ToList();
    }
  }
}
