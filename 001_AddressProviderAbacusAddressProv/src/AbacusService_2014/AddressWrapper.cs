 /*
  * Wraps the generated SOAP client for the Abacus address port so callers can ping, log in, log
  * out and run paged address searches, with each returned address turned into a ContactItem. The
  * token from Login is kept in a field and sent with every Find request until Logout clears it, so
  * Login must come before Find. Find sends one find request, then polls isFinished until the
  * server has finished, and steps through the results one record at a time using bookmarks. It
  * hands the last bookmark back to the caller so that a later call resumes where this one stopped.
  * Ping, Login, Logout and Find log and swallow every exception, and report failure as false or as
  * an empty or partial list.
  */
 namespace AddressProvider.AbacusAddressProvider.AbacusService_2014
{
    using Microsoft.Practices.Prism.Logging;
    using Models;
    using JalneTro.Shared.Contact;
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.Linq;
    using System.Threading;
    using AbacusService;

    /// <summary>
    /// Maps one Abacus address record onto the shared contact model, using the person or the
    /// company layout depending on the subject type.
    /// </summary>
    public static class AddressComTypeExtension
    {
        public static ContactItem ToContactItem(this AddressComType address)
        {
            var contactItem = new ContactItem();

            // Only a SubjectType of 1 takes the person branch; 2 and every other value are treated
            // as a company.
            if (address.SubjectType == (int) AddressType.Person)
            {
                contactItem.AddressType = AddressTypEnum.PersonData;
                contactItem.ContactViewOptions.AddressType = AddressTypeEnum.Private;
                contactItem.ContactViewOptions.SalutationSeparatetLine = true;
                contactItem.ContactViewOptions.SalutationView = true;

                contactItem.Person.LastName = address.LastName;
                contactItem.Person.FirstName = address.FirstName;
                contactItem.Person.Title = address.Title;
                contactItem.Person.Address.Street = address.Line1;
                contactItem.Person.Address.City.ZipCode = address.ZIP;
                contactItem.Person.Address.City.Name = address.City;

                // These three entries are added even when the source value is null or empty.
                contactItem.Person.Communication.Add(new PersonCommunication { Type = PersonCommunicationTypeEnum.Email_direct, Value = address.Email });
                contactItem.Person.Communication.Add(new PersonCommunication { Type = PersonCommunicationTypeEnum.Phone_direct, Value = address.Phone1 });
                contactItem.Person.Communication.Add(new PersonCommunication { Type = PersonCommunicationTypeEnum.Mobile, Value = address.Mobile });
            }
            else
            {
                contactItem.AddressType = AddressTypEnum.CompanyData;
                contactItem.ContactViewOptions.AddressType = AddressTypeEnum.Business;
                contactItem.ContactViewOptions.SalutationSeparatetLine = false;
                contactItem.ContactViewOptions.SalutationView = false;

                // The company name comes from the LastName field and is added as a single name
                // line.
                contactItem.Company.CompanyName.Lines.Add(address.LastName);
                contactItem.Company.Address.Street = address.Line1;
                contactItem.Company.Address.City.ZipCode = address.ZIP;
                contactItem.Company.Address.City.Name = address.City;

                contactItem.Company.Communication.Add(new CompanyCommunication { Type = CompanyCommunicationTypeEnum.Email_central, Value = address.Email });
                contactItem.Company.Communication.Add(new CompanyCommunication { Type = CompanyCommunicationTypeEnum.Phone_central, Value = address.Phone1 });
                // Both phone fields map to Phone_central, so a company gets two central phone
                // entries, Phone1 first and then Phone2.
                contactItem.Company.Communication.Add(new CompanyCommunication { Type = CompanyCommunicationTypeEnum.Phone_central, Value = address.Phone2 });
                contactItem.Company.Communication.Add(new CompanyCommunication { Type = CompanyCommunicationTypeEnum.Mobile, Value = address.Mobile });
            }

            return contactItem;
        }
    }

    public class AddressWrapper : IAddressWrapper
    {
        /// <summary>
        /// Upper limit on the contacts returned by one Find call; the loop in Find shows how the
        /// returned bookmark relates to this limit.
        /// </summary>
        private const int maxResults = 9;
        /// <summary>
        /// Milliseconds slept after each isFinished poll. With FinishPollCount at 50,
        /// WaitForResponse sleeps for about 5 seconds in total before it gives up.
        /// </summary>
        private readonly int FinishPollInterval = 100;
        private readonly int FinishPollCount = 50;
        private ILoggerFacade logger;
        private AddressPortClient client;
        /// <summary>
        /// Session token from the last successful Login. It is null before any login and after
        /// Logout, and Find sends it as it is, even when it is null.
        /// </summary>
        private LoginType loginType;

        /// <summary>
        /// Transport security is turned on only for an https scheme; any other scheme keeps the
        /// None mode set in CreateBinding. Nothing here is caught, so a uri that cannot be parsed
        /// throws to the caller.
        /// </summary>
        public AddressWrapper(string uri, ILoggerFacade logger)
        {
            this.logger = logger;
            var binding = CreateBinding();
            var endpointAddress = new EndpointAddress(uri);
            if (string.Equals(endpointAddress.Uri.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase))
            {
                binding.Security.Mode = BasicHttpSecurityMode.Transport;
            }
            client = new AddressPortClient(binding, endpointAddress);

        }

        public bool Ping()
        {
            try
            {
                // The echo carries the current UTC time so the logged reply can be matched to this
                // request; any non-null reply counts as success, whatever it echoes.
                var ping = new PingType { Echo = DateTime.UtcNow.ToString() };
                logger.Log(string.Format("Sending Ping: {0}", ping.Echo), Category.Info, Priority.None);
                var pingResopnse = client.ping(ping);
                if (pingResopnse != null)
                {
                    logger.Log(string.Format("Ping response: {0}", pingResopnse.Echo), Category.Debug, Priority.None);
                    return true;
                }
            }
            catch (FaultException<AbaConnectFaultType> fault)
            {
                logger.Log(string.Format("Failed to Ping Abacus host: {0}", fault.Detail.Message), Category.Exception, Priority.None);
            }
            catch (Exception e)
            {
                logger.Log(string.Format("Failed to Ping Abacus host: {0}", e.Message), Category.Exception, Priority.None);
            }
            return false;
        }

        public bool Login(string user, string password, int mandant)
        {
            try
            {
                var login = new LoginType();
                var userLogin = new UserLoginType
                {
                    UserName = user,
                    Password = password,
                    Mandant = mandant
                };
                login.Item = userLogin;
                logger.Log(string.Format("Sending login for user \"{0}\", mandant {1}...", user, mandant), Category.Debug, Priority.None);
                var loginResponse = client.login(login);
                // The token is stored only after the call returns; if the login call throws,
                // loginType keeps whatever value it held before.
                loginType = new LoginType();

                // The returned token is wrapped in a new LoginType, which is the form that logout
                // and every Find request expect.
                loginType.Item = loginResponse.LoginToken;
                logger.Log("Login succeeded.", Category.Info, Priority.None);
                return true;
            }
            catch (FaultException<AbaConnectFaultType> fault)
            {
                logger.Log(string.Format("Login failed: {0}", fault.Detail.Message), Category.Exception, Priority.None);
            }
            catch (Exception e)
            {
                logger.Log(string.Format("Login failed: {0}", e.Message), Category.Exception, Priority.None);
            }
            return false;
        }

        public bool Logout()
        {
            // With no token, nothing is sent and the result is true, so calling Logout twice does
            // no harm.
            if (loginType != null)
            {
                try
                {
                    logger.Log("Sending logout...", Category.Debug, Priority.None);
                    client.logout(loginType);
                    // The token is cleared only after the server has accepted the logout; if the
                    // call fails, the token stays so a later Logout can try again.
                    loginType = null;
                    logger.Log("Sucessfully logged out.", Category.Debug, Priority.None);
                    return true;
                }
                catch (FaultException<AbaConnectFaultType> fault)
                {
                    logger.Log(string.Format("Logout failed: {0}", fault.Detail.Message), Category.Exception, Priority.None);
                }
                catch (Exception e)
                {
                    logger.Log(string.Format("Logout failed: {0}", e.Message), Category.Exception, Priority.None);
                }

                return false;
            }
            logger.Log("Already logged out.", Category.Debug, Priority.None);
            return true;
        }

        /// <summary>
        /// Returns at most maxResults contacts. An empty bookmark starts a new search built from
        /// searchParams; a non-empty bookmark resumes after that record and ignores searchParams.
        /// On return, a non-empty bookmark means more records may follow, and an empty one means
        /// the end was reached or nothing matched.
        /// </summary>
        public IEnumerable<ContactItem> Find(IEnumerable<SearchParamModel> searchParams, int index, ref string bookmark)
        {
            var contactItems = new List<ContactItem>();
            try
            {
                var requestParams = new RequestParameterType
                {
                    Login = loginType,
                    Level = LevelType.Warning,
                    LevelSpecified = true,
                    Revision = 0
                };

                var address = new FindType
                {
                    Index = index,
                    IndexSpecified = true
                };

                if (!string.IsNullOrEmpty(bookmark))
                {
                    address.Bookmark = bookmark;
                    address.Operation = OperationType.NEXT;
                }
                else
                {
                    // A new search sends GREATER_EQUAL together with key fields built from
                    // searchParams, so the search starts from those key values.
                    address.Operation = OperationType.GREATER_EQUAL;
                    address.KeyFields = MapSearchParams(searchParams);
                }

                var findRequest = new RequestType
                {
                    AbaConnectParam = requestParams,
                    FindParam = address
                };

                // The first response may still be pending. WaitForResponse replaces findResponse
                // with the polled result, so DataContainer is read from the finished response.
                var findResponse = client.find(findRequest);

                if (WaitForResponse(ref findResponse) && findResponse.DataContainer != null && findResponse.DataContainer.Length > 0)
                {
                    logger.Log("Address found", Category.Debug, Priority.None);
                    // The same request object is reused for paging. Switching to NEXT and dropping
                    // the key fields makes each later call step past the bookmark instead of
                    // repeating the key search.
                    findRequest.FindParam.Operation = OperationType.NEXT;
                    findRequest.FindParam.KeyFields = null;

                    // Example with 20 matches: records 1 to 9 are added. After the ninth, bookmark
                    // holds record 9's bookmark and GetNextAddress has already fetched record 10,
                    // which is dropped because i has reached 9. When the caller passes that
                    // bookmark back, NEXT returns record 10 again as the first record of the next
                    // page. With exactly 9 matches, the tenth fetch returns null and bookmark
                    // becomes empty.
                    var i = 0;
                    while (findResponse != null && i < maxResults)
                    {
                        i++;
                        // Only the first element of DataContainer is read, so each step yields
                        // exactly one record.
                        contactItems.Add(findResponse.DataContainer[0].Address.ToContactItem());

                        bookmark = findResponse.ResponseMessage.Bookmark;
                        findResponse = GetNextAddress(bookmark, findRequest);

                        if (findResponse == null)
                        {
                            // An empty bookmark tells the caller that the result set is used up.
                            bookmark = string.Empty;
                        }
                    }
                }
                else
                {
                    bookmark = string.Empty;
                    logger.Log("No address found", Category.Debug, Priority.None);
                }

                return contactItems;
            }
            catch (FaultException<AbaConnectFaultType> fault)
            {
                logger.Log(string.Format("Error while searching address: {0}", fault.Detail.Message), Category.Exception, Priority.None);
            }
            catch (Exception e)
            {
                logger.Log(string.Format("Error while searching address: {0}", e.Message), Category.Exception, Priority.None);
            }
            // After an exception, the contacts collected so far are returned, and bookmark keeps
            // the last value assigned before the failure.
            return contactItems;
        }


        /// <summary>
        /// Fetches the record after bookmark by changing the shared findRequest, so Find's request
        /// carries the new bookmark afterwards. Returns null when no data came back, the request
        /// never finished, the server reported an error, or the call threw; Find treats each of
        /// these as the end of the results.
        /// </summary>
        private ResponseType GetNextAddress(string bookmark, RequestType findRequest)
        {
            try
            {
                findRequest.FindParam.Bookmark = bookmark;
                var findResponse = client.find(findRequest);
                if (WaitForResponse(ref findResponse) && findResponse.DataContainer != null && findResponse.DataContainer.Length > 0)
                {
                    return findResponse;
                }
            }
            catch (FaultException<AbaConnectFaultType> fault)
            {
                logger.Log(string.Format("Error while getting next address for bookmark {0}: {1}", bookmark, fault.Detail.Message), Category.Exception, Priority.None);
            }
            catch (Exception e)
            {
                logger.Log(string.Format("Error while getting next address for bookmark {0}: {1}", bookmark, e.Message), Category.Exception, Priority.None);
            }

            return null;
        }

        /// <summary>
        /// Builds the binding in code rather than from configuration: MTOM encoding, 500000-byte
        /// message and string-content limits, one-minute open, send and close timeouts, a
        /// ten-minute receive timeout and no security, which the constructor raises to Transport
        /// for https.
        /// </summary>
        private static BasicHttpBinding CreateBinding()
        {
            var binding = new BasicHttpBinding()
            {
                CloseTimeout = new TimeSpan(0, 1, 0),
                OpenTimeout = new TimeSpan(0, 1, 0),
                ReceiveTimeout = new TimeSpan(0, 10, 0),
                SendTimeout = new TimeSpan(0, 1, 0),
                AllowCookies = false,
                BypassProxyOnLocal = false,
                HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
                MaxBufferSize = 500000,
                MaxBufferPoolSize = 512 * 1024,
                MaxReceivedMessageSize = 500000,
                MessageEncoding = WSMessageEncoding.Mtom,
                TextEncoding = System.Text.Encoding.UTF8,
                TransferMode = TransferMode.Buffered,
                UseDefaultWebProxy = true,
                ReaderQuotas =
                {         
                    MaxDepth = 32,                     
                    MaxStringContentLength =  500000,   
                    MaxArrayLength = 16384,            
                    MaxBytesPerRead = 4096,            
                    MaxNameTableCharCount = 16384        
                },
                Security =
                {
                    Mode = BasicHttpSecurityMode.None
                }
            };
            return binding;
        }

        /// <summary>
        /// If the response already reports finished, no poll is made. Otherwise isFinished is
        /// called with the request ID up to FinishPollCount times, sleeping FinishPollInterval
        /// after each call. Each polled response replaces the ref argument, so the caller sees the
        /// last one.
        /// </summary>
        private bool WaitForResponse(ref ResponseType requestResponse)
        {
            if (!requestResponse.ResponseMessage.IsFinished)
            {
                var isFinishedRequest = new RequestFinishedType { RequestID = requestResponse.ResponseMessage.RequestID };
                var count = FinishPollCount;

                while (!requestResponse.ResponseMessage.IsFinished && count > 0)
                {
                    requestResponse = client.isFinished(isFinishedRequest);
                    Thread.Sleep(FinishPollInterval);
                    count--;
                }

                if (!requestResponse.ResponseMessage.IsFinished)
                {
                    logger.Log("Timeout while waiting for request to finish.", Category.Exception, Priority.None);
                }
            }
            // True only when the request finished and returned no Error-level message; a request
            // still unfinished after 50 polls gives false, the same as an error.
            return requestResponse.ResponseMessage.IsFinished && !ContainsErrors(requestResponse);
        }

        /// <summary>
        /// Logs every Error-level message instead of stopping at the first one; Information and
        /// Warning messages are ignored, and a null message list counts as no errors.
        /// </summary>
        private bool ContainsErrors(ResponseType requestResponse)
        {
            var containsError = false;
            if (requestResponse.ResponseMessage.Messages != null)
            {
                foreach (var message in requestResponse.ResponseMessage.Messages)
                {
                    if (message.Level == LevelType.Error)
                    {
                        logger.Log(string.Format("Abacus error {0}: {1}", message.Code, message.Text), Category.Exception, Priority.None);
                        containsError = true;
                    }
                }
            }
            return containsError;
        }

        /// <summary>
        /// Sorts the search parameters by their Type string into the three typed arrays of the
        /// key-field object. Matching is exact and case-sensitive: only "String", "Long" and "Date"
        /// are used, and parameters of any other Type are dropped. An array stays unset when no
        /// parameter has its type, and within each type the input order is kept. A null
        /// searchparams throws in ToList, and Find catches it.
        /// </summary>
        private ObjectDataType MapSearchParams(IEnumerable<SearchParamModel> searchparams)
        {
            var objectDataType = new ObjectDataType();
            var searchparamList = searchparams.ToList();

            var stringParams = searchparamList.Where(sp => sp.Type == "String").ToList();

            if (stringParams.Count > 0)
            {
                var stringData = new StringDataType[stringParams.Count];
                for (var i = 0; i < stringParams.Count; i++)
                {
                    stringData[i] = new StringDataType();
                    stringData[i].Name = stringParams[i].Name;
                    // This is a direct cast, so a Value that is not a string throws
                    // InvalidCastException, which Find catches and logs.
                    stringData[i].Value = (string)stringParams[i].Value;
                }
                objectDataType.StringData = stringData;
            }

            var longParams = searchparamList.Where(sp => sp.Type == "Long").ToList();

            if (longParams.Count > 0)
            {
                var longData = new LongDataType[longParams.Count];
                for (var i = 0; i < longParams.Count; i++)
                {
                    longData[i] = new LongDataType();
                    longData[i].Name = longParams[i].Name;
                    // A null Value becomes 0, and a string that cannot be parsed throws, which
                    // Find also catches.
                    longData[i].Value = Convert.ToInt64(longParams[i].Value);
                }
                objectDataType.LongData = longData;
            }

            var dateParams = searchparamList.Where(sp => sp.Type == "Date").ToList();

            if (dateParams.Count > 0)
            {
                var dateData = new DateDataType[dateParams.Count];
                for (var i = 0; i < dateParams.Count; i++)
                {
                    dateData[i] = new DateDataType();
                    dateData[i].Name = dateParams[i].Name;
                    // A null Value becomes DateTime.MinValue, and a string Value is parsed using
                    // the current culture.
                    dateData[i].Value = Convert.ToDateTime(dateParams[i].Value);
                }
                objectDataType.DateData = dateData;
            }

            return objectDataType;
        }
    }
}
