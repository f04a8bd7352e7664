/*
 * Builds an Address element for one contact and decides whether prefixed fields are joined by
 * unprefixed ones. It first captures a company-name value into a result tree fragment, picks a
 * "Company" or "Person" prefix from the type argument, and then writes the element. For each field
 * (Street, CareOf, Apartment, Floor, City with ZipCode) it gathers the elements from mapElements
 * whose attribute equals the prefixed field name, or in a second pass the bare name, and hands
 * them to k with the address. The calls run in a fixed order while Address is open, ending with
 * bg.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Xml.Xsl.Runtime;

public static partial class ContactMappingConverter {
 /// <summary>
 /// Takes the runtime plus two navigators: address is passed unchanged to every helper call, and
 /// typ is read only through its string value, compared with "private".
 /// </summary>
 private static void e(XmlQueryRuntime runtime, XPathNavigator address, XPathNavigator typ) {
  // The local begins as the runtime's main output, but StartRtfConstruction replaces it with a
  // fragment writer through its out parameter. EndRtfConstruction puts the main writer back, so
  // anything written between the two calls lands in the fragment.
  XmlQueryOutput output = runtime.Output;
  runtime.StartRtfConstruction("file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl", out output);

  // Collect the company name fields
  XmlQueryNodeSequence companyNameNodes = XmlQueryNodeSequence.CreateOrReuse(null);
  // An element is kept if its attribute value matches any of three names. The three attribute
  // navigators are separate locals, and each is passed back to SyncToNavigator on the next pass so
  // it can be reused across iterations.
  IList<XPathNavigator> companyElements = mapElements(runtime);
  XPathNavigator plainNameAttribute = null;
  XPathNavigator companyNameAttribute = null;
  XPathNavigator nameAttribute = null;
  for (int i = 0; i < companyElements.Count; i++) {
   XPathNavigator element = companyElements[i];
   plainNameAttribute = SyncToNavigator(plainNameAttribute, element);
   // string.Equals is ordinal and case-sensitive, so "companyname" would not match. If the
   // attribute is absent, MoveToAttribute returns false and the value is never compared.
   bool matches = plainNameAttribute.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1))
    && string.Equals(plainNameAttribute.Value, "CompanyName");
   // The later tests run only after earlier ones fail, so compPrefix is evaluated only for
   // elements that do not carry the plain "CompanyName" value.
   if (!matches) {
    companyNameAttribute = SyncToNavigator(companyNameAttribute, element);
    matches = companyNameAttribute.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1))
     && string.Equals(companyNameAttribute.Value, compPrefix(runtime).Value + "_CompanyName");
   }
   if (!matches) {
    nameAttribute = SyncToNavigator(nameAttribute, element);
    matches = nameAttribute.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1))
     && string.Equals(nameAttribute.Value, compPrefix(runtime).Value + "_Name");
   }
   // Every matching element is cloned in list order, duplicates included. If nothing matches, l
   // still receives an empty sequence.
   if (matches) {
    companyNameNodes.AddClone(element);
   }
  }
  // The call runs while the fragment writer is active, so whatever it emits becomes the content of
  // companyName rather than part of the Address output.
  l(runtime, companyNameNodes, address, XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)));
  // This call has to come before any write meant for the real output, because it restores the main
  // writer into output. Without it, Address would be written into the fragment.
  XPathNavigator companyName = runtime.EndRtfConstruction(out output);

  // Any typ other than exactly "private" selects "Company". For example, "Private" with a capital
  // P also yields "Company", because the comparison is ordinal.
  XPathNavigator prefix = runtime.TextRtfConstruction(!string.Equals(typ.Value, "private") ? "Company" : "Person", "file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
  // Worked cases: typ "business" gives true whatever the company name is. Typ "private" with an
  // empty fragment value gives true. Typ "private" with a non-empty company name gives false, so
  // only the "Person_" fields are emitted.
  bool writeUnprefixed = !string.Equals(typ.Value, "private") || string.Equals(companyName.Value, "");

  // Every k and bg call below runs between this start tag and the WriteEndElement at the end,
  // using the restored main writer.
  output.WriteStartElementLocalName("Address");

  // Street
  XPathNavigator streetName = runtime.TextRtfConstruction("Street", "file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
  // Matches elements whose attribute value is the prefix joined with "_Street", for example
  // "Company_Street" or "Person_Street". The empty-string items and strings passed to k after the
  // node sequence are fixed arguments at every call site, except the City call.
  XmlQueryNodeSequence streetNodes = XmlQueryNodeSequence.CreateOrReuse(null);
  IList<XPathNavigator> streetElements = mapElements(runtime);
  XPathNavigator streetAttribute = null;
  for (int i = 0; i < streetElements.Count; i++) {
   XPathNavigator element = streetElements[i];
   streetAttribute = SyncToNavigator(streetAttribute, element);
   if (streetAttribute.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1))
    && string.Equals(streetAttribute.Value, prefix.Value + "_Street")) {
    streetNodes.AddClone(element);
   }
  }
  // The prefixed pass always runs, even when streetNodes is empty.
  k(runtime, streetName, streetNodes,
   XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
   XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
   XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
   XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
   "", "", "", address);
  // The unprefixed pass runs after the prefixed one for the same field, so its call to k always
  // follows the prefixed call for that field. The same order holds for CareOf, Apartment and
  // Floor.
  if (writeUnprefixed) {
   XPathNavigator generalStreetName = runtime.TextRtfConstruction("Street", "file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
   XmlQueryNodeSequence generalStreetNodes = XmlQueryNodeSequence.CreateOrReuse(null);
   IList<XPathNavigator> generalStreetElements = mapElements(runtime);
   XPathNavigator generalStreetAttribute = null;
   for (int i = 0; i < generalStreetElements.Count; i++) {
    XPathNavigator element = generalStreetElements[i];
    generalStreetAttribute = SyncToNavigator(generalStreetAttribute, element);
    // This compares with the bare field name, with no prefix, so an element named "Street" is
    // picked up only when writeUnprefixed is true.
    if (generalStreetAttribute.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1))
     && string.Equals(generalStreetAttribute.Value, "Street")) {
     generalStreetNodes.AddClone(element);
    }
   }
   k(runtime, generalStreetName, generalStreetNodes,
    XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
    XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
    XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
    XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
    "", "", "", address);
  }

  // CareOf
  XPathNavigator careOfName = runtime.TextRtfConstruction("CareOf", "file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
  XmlQueryNodeSequence careOfNodes = XmlQueryNodeSequence.CreateOrReuse(null);
  IList<XPathNavigator> careOfElements = mapElements(runtime);
  XPathNavigator careOfAttribute = null;
  for (int i = 0; i < careOfElements.Count; i++) {
   XPathNavigator element = careOfElements[i];
   careOfAttribute = SyncToNavigator(careOfAttribute, element);
   if (careOfAttribute.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1))
    && string.Equals(careOfAttribute.Value, prefix.Value + "_CareOf")) {
    careOfNodes.AddClone(element);
   }
  }
  // Same pattern as Street, with "_CareOf" appended to the prefix and k given the "CareOf" name
  // fragment.
  k(runtime, careOfName, careOfNodes,
   XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
   XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
   XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
   XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
   "", "", "", address);
  if (writeUnprefixed) {
   XPathNavigator generalCareOfName = runtime.TextRtfConstruction("CareOf", "file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
   XmlQueryNodeSequence generalCareOfNodes = XmlQueryNodeSequence.CreateOrReuse(null);
   IList<XPathNavigator> generalCareOfElements = mapElements(runtime);
   XPathNavigator generalCareOfAttribute = null;
   for (int i = 0; i < generalCareOfElements.Count; i++) {
    XPathNavigator element = generalCareOfElements[i];
    generalCareOfAttribute = SyncToNavigator(generalCareOfAttribute, element);
    if (generalCareOfAttribute.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1))
     && string.Equals(generalCareOfAttribute.Value, "CareOf")) {
     generalCareOfNodes.AddClone(element);
    }
   }
   k(runtime, generalCareOfName, generalCareOfNodes,
    XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
    XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
    XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
    XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
    "", "", "", address);
  }

  // Apartment
  XPathNavigator apartmentName = runtime.TextRtfConstruction("Apartment", "file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
  XmlQueryNodeSequence apartmentNodes = XmlQueryNodeSequence.CreateOrReuse(null);
  IList<XPathNavigator> apartmentElements = mapElements(runtime);
  XPathNavigator apartmentAttribute = null;
  for (int i = 0; i < apartmentElements.Count; i++) {
   XPathNavigator element = apartmentElements[i];
   apartmentAttribute = SyncToNavigator(apartmentAttribute, element);
   if (apartmentAttribute.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1))
    && string.Equals(apartmentAttribute.Value, prefix.Value + "_Apartment")) {
    apartmentNodes.AddClone(element);
   }
  }
  // Same pattern with "_Apartment" and the "Apartment" name fragment.
  k(runtime, apartmentName, apartmentNodes,
   XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
   XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
   XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
   XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
   "", "", "", address);
  if (writeUnprefixed) {
   XPathNavigator generalApartmentName = runtime.TextRtfConstruction("Apartment", "file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
   XmlQueryNodeSequence generalApartmentNodes = XmlQueryNodeSequence.CreateOrReuse(null);
   IList<XPathNavigator> generalApartmentElements = mapElements(runtime);
   XPathNavigator generalApartmentAttribute = null;
   for (int i = 0; i < generalApartmentElements.Count; i++) {
    XPathNavigator element = generalApartmentElements[i];
    generalApartmentAttribute = SyncToNavigator(generalApartmentAttribute, element);
    if (generalApartmentAttribute.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1))
     && string.Equals(generalApartmentAttribute.Value, "Apartment")) {
     generalApartmentNodes.AddClone(element);
    }
   }
   k(runtime, generalApartmentName, generalApartmentNodes,
    XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
    XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
    XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
    XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
    "", "", "", address);
  }

  // Floor
  XPathNavigator floorName = runtime.TextRtfConstruction("Floor", "file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
  XmlQueryNodeSequence floorNodes = XmlQueryNodeSequence.CreateOrReuse(null);
  IList<XPathNavigator> floorElements = mapElements(runtime);
  XPathNavigator floorAttribute = null;
  for (int i = 0; i < floorElements.Count; i++) {
   XPathNavigator element = floorElements[i];
   floorAttribute = SyncToNavigator(floorAttribute, element);
   if (floorAttribute.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1))
    && string.Equals(floorAttribute.Value, prefix.Value + "_Floor")) {
    floorNodes.AddClone(element);
   }
  }
  // Same pattern with "_Floor" and the "Floor" name fragment.
  k(runtime, floorName, floorNodes,
   XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
   XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
   XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
   XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
   "", "", "", address);
  // Last unprefixed pass. City and ZipCode below have no unprefixed variant, so for them only the
  // prefixed elements are ever collected.
  if (writeUnprefixed) {
   XPathNavigator generalFloorName = runtime.TextRtfConstruction("Floor", "file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
   XmlQueryNodeSequence generalFloorNodes = XmlQueryNodeSequence.CreateOrReuse(null);
   IList<XPathNavigator> generalFloorElements = mapElements(runtime);
   XPathNavigator generalFloorAttribute = null;
   for (int i = 0; i < generalFloorElements.Count; i++) {
    XPathNavigator element = generalFloorElements[i];
    generalFloorAttribute = SyncToNavigator(generalFloorAttribute, element);
    if (generalFloorAttribute.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1))
     && string.Equals(generalFloorAttribute.Value, "Floor")) {
     generalFloorNodes.AddClone(element);
    }
   }
   k(runtime, generalFloorName, generalFloorNodes,
    XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
    XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
    XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
    XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
    "", "", "", address);
  }

  // City and ZipCode
  XPathNavigator cityName = runtime.TextRtfConstruction("City", "file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
  // City elements are gathered here but passed to k only after the ZipCode elements are collected,
  // because both go into a single call.
  XmlQueryNodeSequence cityNodes = XmlQueryNodeSequence.CreateOrReuse(null);
  IList<XPathNavigator> cityElements = mapElements(runtime);
  XPathNavigator cityAttribute = null;
  for (int i = 0; i < cityElements.Count; i++) {
   XPathNavigator element = cityElements[i];
   cityAttribute = SyncToNavigator(cityAttribute, element);
   if (cityAttribute.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1))
    && string.Equals(cityAttribute.Value, prefix.Value + "_City")) {
    cityNodes.AddClone(element);
   }
  }
  // This empty-string item goes in the slot where the other calls pass their first empty item; the
  // two slots after it carry the ZipCode name and nodes.
  XmlQueryItemSequence cityEmpty = XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
  // Unlike the other field names, the ZipCode name fragment is wrapped in a node sequence, because
  // it fills a sequence-typed argument of k.
  XmlQueryNodeSequence zipCodeName = XmlQueryNodeSequence.CreateOrReuse(null, runtime.TextRtfConstruction("ZipCode", "file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl"));
  XmlQueryNodeSequence zipCodeNodes = XmlQueryNodeSequence.CreateOrReuse(null);
  IList<XPathNavigator> zipCodeElements = mapElements(runtime);
  XPathNavigator zipCodeAttribute = null;
  for (int i = 0; i < zipCodeElements.Count; i++) {
   XPathNavigator element = zipCodeElements[i];
   zipCodeAttribute = SyncToNavigator(zipCodeAttribute, element);
   if (zipCodeAttribute.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1))
    && string.Equals(zipCodeAttribute.Value, prefix.Value + "_ZipCode")) {
    zipCodeNodes.AddClone(element);
   }
  }
  // This is the only call in which k receives two field names and two node lists. If either list
  // is empty, it is still passed, as an empty sequence.
  k(runtime, cityName, cityNodes, cityEmpty, zipCodeName, zipCodeNodes,
   XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)),
   "", "", "", address);

  // bg receives the flag, prefix, company-name fragment, type and address computed above, and runs
  // while Address is still open, after all field calls.
  bg(runtime, writeUnprefixed, prefix, companyName, typ, address);
  // Closes the Address element opened earlier on the restored main output.
  output.WriteEndElement();
 }
}
