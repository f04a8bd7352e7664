/*
 * Fills a label dialog view model with fixed sample data instead of loaded data: two contacts
 * wrapped as source labels, three shipping methods, and two label templates whose configurations
 * are parsed from inline XML. The constructor runs the base constructor first and then replaces
 * the contact list, shipping methods and templates. Only after the templates exist does it select
 * the first one and set the dialog's dimensions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Converter;
using JalneTro.Shared.DocumentFunction;
using System.Xml.Linq;

namespace JalneTro.LabelData.ViewModel
{
	public class LabelDlgViewModelDesignTime : LabelDlgViewModel
	{
		#region Konstruktoren

		public LabelDlgViewModelDesignTime()
			: base()
		{
			ContactListItems = new ObservableCollection<LabelViewModel>();

			// Each contact becomes a LabelViewModel with number 0, which makes it a source label,
			// and with this dialog as its owner. Assigning Contact runs UpdateText, so each
			// entry's Text is its LabelPreview or a generated address block.
			new List<ContactItem>
			{
				new ContactItem()
				{
                    AddressType = AddressTypEnum.PersonData,
                    Person = new Person()
                    {
                        FirstName = "Anna",
                        LastName = "Beispiel",
                        Address = new Address()
                        {
                            Street = "Musterweg 10",
                            City = new City()
                            {
                                Name = "Musterdorf",
                                ZipCode = "1234",
                            },
                        },
                    },
                },
				new ContactItem()
				{
                    AddressType = AddressTypEnum.PersonData,
                    Person = new Person()
                    {
                        FirstName = "Lena",
                        LastName = "Probst",
                        Address = new Address()
                        {
                            Street = "Bahnhofstr. 11",
                            City = new City()
                            {
                                Name = "St. Gallen",
                                ZipCode = "9000",
                            },
                        },
                    },
				},
			}
			.ForEach(x => ContactListItems.Add(new LabelViewModel(0, this) { Contact = x }));

			ShippingMethods = new ObservableCollection<Transmission>
			{
				new Transmission
				{
					// The first entry pairs a default key with a bracketed placeholder text, while
					// the other two use the same string for both properties.
					TypeOfDistribution            = "DefaultText",
					TypeOfDistributionAddressText = "[Versandart]",
				},
				new Transmission
				{
					TypeOfDistribution = "Express",
					TypeOfDistributionAddressText = "Express",
				},
				new Transmission
				{
					TypeOfDistribution            = "Einschreiben",
					TypeOfDistributionAddressText = "Einschreiben",
				}
			};

			// Both templates carry identical XML with 2 columns and 3 rows. Assigning
			// Configuration on LabelTemplateItem computes each template's Dimensions through
			// LabelDataModule.GetDimensions.
			LabelTemplates = new List<LabelTemplateItem>
			{
				new LabelTemplateItem
				{
					// A fresh Guid is drawn on each construction, so template ids differ between
					// instances.
					Id            = Guid.NewGuid(),
					Name          = "Etikettenvorlage",
					Configuration = new Configuration
					{
						Xml = XDocument.Parse
						                   (
						                    "<LabelDataConfiguration>" +
						                    "<LabelTemplate>" +
						                    "<Columns>2</Columns>" +
						                    "<Rows>3</Rows>" +
						                    "</LabelTemplate>" +
						                    "</LabelDataConfiguration>"
						                   ),
					},
				},
				new LabelTemplateItem
				{
					Id = Guid.NewGuid(),
					Name = "Etikettenvorlage gross",
						Configuration = new Configuration
						{
							Xml = XDocument.Parse
								(
								"<LabelDataConfiguration>" +
								"<LabelTemplate>" +
								"<Columns>2</Columns>" +
								"<Rows>3</Rows>" +
								"</LabelTemplate>" +
								"</LabelDataConfiguration>"
						),
					},
				}
			};

			// Picks "Etikettenvorlage", the first template; FirstOrDefault would give null only
			// for an empty list.
			SelectedLabelTemplate = LabelTemplates.FirstOrDefault();
			// The dialog's Dimensions are assigned directly here rather than read from the
			// selected template's computed Dimensions.
			Dimensions = new Tuple<int, int>(6, 2);
		}

		#endregion
	}
}
