/*
 * Turns free-text recipient addresses into contact records. The Tokenizer splits the text into
 * lines and tokens, and the trained model assigns each token a category. FillAddressFromTokens
 * then groups the tokens by category into an intermediate Address holding street, city, zip,
 * country and up to two persons. ParseContactItem maps that Address onto a ContactItem, choosing
 * between person, company or combined data and building the postal address with a country fallback
 * chain.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JalneTro.Server.RecipientAddresses.AddressParser.Data;
using JalneTro.Server.RecipientAddresses.AddressParser.ML;
using JalneTro.Shared;
using JalneTro.Shared.Contact;
using JalneTro.Shared.NetStandard.Collections.Extensions;
using JalneTro.Shared.Utilities;

namespace JalneTro.Server.RecipientAddresses.AddressParser
{
    public class Parser
    {
        private readonly TrainedAddressParser _trainedAddressParser;


        public Parser(TrainedAddressParser trainedAddressParser)
        {
            _trainedAddressParser = trainedAddressParser;
        }

        public List<TokenLine> TokenizeAndCategorize(string address)
        {
            var tokenLines = Tokenizer.Tokenize(address);
            // Categories are written onto the same Token objects in place, so the returned lines
            // carry the model's predictions.
            tokenLines.SelectMany(l => l.Tokens).ForEach(t => { t.Category = _trainedAddressParser.PredictTokenCategoryFromFeatures(t); });

            return tokenLines;
        }

        public static Address FillAddressFromTokens(List<TokenLine> tokens)
        {
            // The lookup keeps each category's tokens in text order across all lines.
            // CombineTokens therefore joins them with single spaces, so street tokens from two
            // lines become one string. A category with no tokens yields an empty string.
            var tokenLookup = tokens.SelectMany(t => t.Tokens).ToLookup(t => t.Category);

            var address = new Address
            {
                City = CombineTokens(TokenCategory.City, tokenLookup),
                Company = CombineTokens(TokenCategory.Company, tokenLookup),
                Street = CombineTokens(TokenCategory.Street, tokenLookup),
                StreetNumber = CombineTokens(TokenCategory.StreetNumber, tokenLookup)
            };

            ParseCountryAndZip(address, tokenLookup);

            var personTokens = tokens
                .SelectMany(l => l.Tokens)
                .Where(t => t.Category == TokenCategory.FirstName || t.Category == TokenCategory.LastName)
                .ToArray();
            if (personTokens.Length > 0)
            {
                var firstLine = personTokens[0].LineNumber;
                var firstPerson = personTokens.TakeWhile(t => t.LineNumber == firstLine).ToArray();
                var secondPerson = personTokens.Skip(firstPerson.Length).ToArray();

                // A second person is split off only if the first person's line contained a last
                // name. Otherwise all person tokens across all lines are merged into a single
                // person.
                if (firstPerson.Any(f => f.Category == TokenCategory.LastName))
                {
                    address.FirstPerson = ConvertToPerson(firstPerson);
                    address.SecondPerson = ConvertToPerson(secondPerson);
                }
                else
                {
                    address.FirstPerson = ConvertToPerson(personTokens);
                }
            }

            // When Country does not hold recognized country info, it is set to the joined
            // Country-category tokens as plain text.
            if (!address.Country.HasT1 || address.Country.Field1 == null)
            {
                address.Country = CombineTokens(TokenCategory.Country, tokenLookup);
            }

            return address;
        }

        private static void ParseCountryAndZip(Address address, ILookup<TokenCategory, Token> tokenLookup)
        {
            // Zip and CountryAndZip tokens are joined into one string. If CountryPrefix.HasPrefix
            // finds a country in it, the returned zip part and that country are stored. Otherwise
            // the whole joined string becomes the zip.
            var combinedCountryAndZipTokens = tokenLookup[TokenCategory.Zip]
                .Concat(tokenLookup[TokenCategory.CountryAndZip]);

            var countryAndZip = CombineTokens(combinedCountryAndZipTokens);
            if (CountryPrefix.HasPrefix(countryAndZip, out var zipPrefixCountry, out var zip))
            {
                address.Zip = zip;
                address.Country = zipPrefixCountry;
            }
            else
            {
                address.Zip = countryAndZip;
            }

            // Explicit Country tokens take precedence over a country derived from the zip. A name
            // CountryPrefix recognizes yields country info, and anything else is kept as plain
            // text.
            if (tokenLookup.Contains(TokenCategory.Country))
            {
                var combinedCountryName = CombineTokens(TokenCategory.Country, tokenLookup);
                if (CountryPrefix.IsCountryName(combinedCountryName, out var countryInfo))
                {
                    address.Country = countryInfo;
                }
                else
                {
                    address.Country = combinedCountryName;
                }
            }
        }

        private static Person ConvertToPerson(Token[] tokens)
        {
            // An empty token set returns null rather than an empty person, so callers can test for
            // absence. FillAddressFromTokens relies on this when there is no second person.
            if (tokens.Length == 0)
            {
                return null;
            }

            var containedLastName = tokens.Any(t => t.Category == TokenCategory.LastName);

            var person = new Person();
            if (containedLastName)
            {
                person.FirstName = CombineTokens(tokens.Where(t => t.Category == TokenCategory.FirstName));
                person.LastName = CombineTokens(tokens.Where(t => t.Category == TokenCategory.LastName));
            }
            else
            {
                // Without any LastName token, the last token becomes the last name and the rest
                // form the first name. For example, tokens A, B, C give first name "A B" and last
                // name "C".
                person.FirstName = CombineTokens(tokens.Take(tokens.Length - 1));
                person.LastName = tokens.Last().Value;
            }

            return person;
        }

        private static string CombineTokens(TokenCategory category, ILookup<TokenCategory, Token> tokenLookup)
        {
            var tokens = tokenLookup[category];
            return CombineTokens(tokens);
        }

        private static string CombineTokens(IEnumerable<Token> tokens)
        {
            return string.Join(" ", tokens.Select(t => t.Value));
        }

        public ContactItem ParseContactItem(string text, string selectedCountryId)
        {
            var tokenLines = TokenizeAndCategorize(text);
            var address = FillAddressFromTokens(tokenLines);


            var contactItem = new ContactItem
            {
                AddressType = (string.IsNullOrEmpty(address.Company)
                    ? AddressTypEnum.PersonData
                    : (string.IsNullOrEmpty(address.FirstPerson?.LastName) ? AddressTypEnum.CompanyData : AddressTypEnum.CompanyAndPersonData))
            };

            contactItem.SetFixedFullAddress(text);
            contactItem.ContactViewOptions = new ContactViewOptions {ShowProviderLayout = true};

            // For person addresses the postal address is attached to the first person, while the
            // second person receives only names.
            if (contactItem.AddressType == AddressTypEnum.PersonData || contactItem.AddressType == AddressTypEnum.CompanyAndPersonData)
            {
                if (address.FirstPerson != null)
                {
                    contactItem.Person = new JalneTro.Shared.Contact.Person
                    {
                        FirstName = address.FirstPerson.FirstName,
                        LastName = address.FirstPerson.LastName,
                        Address = GetContactAddress(address, selectedCountryId)
                    };
                }

                if (address.SecondPerson != null)
                {
                    contactItem.AdditionalPerson.FirstName = address.SecondPerson.FirstName;
                    contactItem.AdditionalPerson.LastName = address.SecondPerson.LastName;
                }
            }

            if (contactItem.AddressType == AddressTypEnum.CompanyAndPersonData || contactItem.AddressType == AddressTypEnum.CompanyData)
            {
                // The company gets its own address object from a separate GetContactAddress call.
                // Its name becomes the single line of the multi-line company name.
                contactItem.Company = new Company
                {
                    Address = GetContactAddress(address, selectedCountryId),
                    CompanyName = new MultiLineText
                    {
                        Lines = new List<string> { address.Company }
                    }
                };
            }

            return contactItem;
        }

        private static Shared.Contact.Address GetContactAddress(Address address, string selectedCountryId)
        {
            var contactAddress = new Shared.Contact.Address
            {
                Street = address.Street + " " + address.StreetNumber,
                City = new Shared.Contact.City
                {
                    Name = address.City,
                    ZipCode = address.Zip,
                }
            };

            // Country priority runs as follows: recognized country info first, then non-empty
            // country text, then Germany when the zip has five characters, and finally just the
            // short code supplied by the caller.
            if (address.Country.HasT1)
            {
                contactAddress.Country = new Shared.Contact.Country
                {
                    Name = address.Country.Field1.EnglishName,
                    ShortCode = address.Country.Field1.TwoLetterISORegionName
                };
                // For these five region codes, compared in lowercase, the country name uses
                // DisplayName instead of EnglishName.
                if (address.Country.Field1.TwoLetterISORegionName.ToLowerInvariant() == "de" ||
                    address.Country.Field1.TwoLetterISORegionName.ToLowerInvariant() == "at" ||
                    address.Country.Field1.TwoLetterISORegionName.ToLowerInvariant() == "ch" ||
                    address.Country.Field1.TwoLetterISORegionName.ToLowerInvariant() == "fr" ||
                    address.Country.Field1.TwoLetterISORegionName.ToLowerInvariant() == "it")
                {
                    contactAddress.Country.Name = address.Country.Field1.DisplayName;
                }
            }
            else if (address.Country.HasT2 && !string.IsNullOrEmpty(address.Country.Field2))
            {
                contactAddress.Country = new Shared.Contact.Country
                {
                    Name = address.Country.Field2
                };
            }
            else if (address.Zip?.Length == 5)
            {
                // This branch is reached only when no country was found and the zip has exactly
                // five characters. Such an address is assigned the "de" region.
                var germanRegion = new RegionInfo("de");
                contactAddress.Country = new Shared.Contact.Country
                {
                    ShortCode = germanRegion.TwoLetterISORegionName,
                    Name = germanRegion.DisplayName
                };
            }
            else
            {
                // As a last resort only the caller's selected country id is set, with no country
                // name.
                contactAddress.Country = new Shared.Contact.Country
                {
                    ShortCode = selectedCountryId
                };
            }

            return contactAddress;
        }

        public override string ToString()
        {
            return _trainedAddressParser.ToString();
        }
    }
}
