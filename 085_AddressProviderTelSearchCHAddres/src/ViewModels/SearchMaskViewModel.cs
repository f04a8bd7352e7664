/*
 * Drives a search form in which two free-text fields and two category flags feed a command that
 * runs an HTTP query on a worker task. The provider's begin and end events toggle a flag that
 * disables the command while a request is running. The request tries the configured API keys in
 * random order and moves on when a key gets HTTP 403, a request-limit message or unparsable XML.
 * The first parsed response goes through an embedded XSLT stylesheet into the host's contact list,
 * and every outcome ends with RaiseEndSearch.
 */
using JalneTro.Controls;
using JalneTro.Controls.Prism;
using JalneTro.Core.Network;
using JalneTro.Security.Cryptography;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Helper;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;

namespace AddressProvider.TelSearchCHAddressProvider.ViewModels {
    internal class SearchMaskViewModel : BaseModel {
        private readonly TelSearchCHAddressProvider provider;
        private string what;
        private string where;
        /// <summary>
        /// Cleared by BeginSearchEvent and set again by EndSearchEvent, so the form cannot start a
        /// second search while one is running.
        /// </summary>
        private bool canSearch = true;

        public SearchMaskViewModel (TelSearchCHAddressProvider provider) {
            this.provider = provider;

            SearchCommand = new DelegateCommand (Search, CanSearch);
            Private = true;
            Company = true;
            What = "";
            Where = "";

            provider.EndSearchEvent += (o, args) => {
                canSearch = true;
            };

            provider.BeginSearchEvent += (o, args) => {
                canSearch = false;
            };
        }

        public string What {
            get => what;
            set {
                what = value;

                RaisePropertyChanged (() => What);
                // Re-evaluates CanSearch so the command becomes enabled as soon as either field
                // holds non-blank text.
                SearchCommand.RaiseCanExecuteChanged ();
            }
        }

        public string Where {
            get => where;
            set {
                where = value;

                RaisePropertyChanged (() => Where);
                SearchCommand.RaiseCanExecuteChanged ();
            }
        }

        public bool Private { get; set; }

        public bool Company { get; set; }

        public DelegateCommand SearchCommand { get; set; }

        /// <summary>
        /// What and Where must not be null here; the constructor and Init start both as empty
        /// strings.
        /// </summary>
        private bool CanSearch () => canSearch && (What.Trim ().Length > 0 || Where.Trim ().Length > 0);

        private void Search () {
            // Guards direct calls as well, since Execute can be invoked without checking
            // CanExecute first.
            if (!CanSearch ()) {
                return;
            }

            // Raised on the calling thread before the task starts, so the command is disabled
            // before the request begins.
            provider.RaiseBeginSearch ();

            Task.Factory.StartNew (SearchRequest);
        }

        private void SearchRequest () {
            try {
                provider.Logger.Log ("Start search request (tel.search.ch)", Microsoft.Practices.Prism.Logging.Category.Info, Microsoft.Practices.Prism.Logging.Priority.None);
                using (var downloadHelper = new WebDownload (provider.Properties.Timeout)) {
                    if (What.Trim ().Length > 0) {
                        // Collapses runs of spaces and joins the words with '+'. Example: 'foo
                        // bar' becomes 'foo+bar'. The Trim check guarantees at least one non-empty
                        // word, which Aggregate needs because it throws on an empty sequence.
                        downloadHelper.QueryString.Add ("was", What.Split (' ').Where (x => x.Length > 0).Aggregate ((current, next) => current + "+" + next));
                    }

                    if (Where.Trim ().Length > 0) {
                        downloadHelper.QueryString.Add ("wo", Where.Split (' ').Where (x => x.Length > 0).Aggregate ((current, next) => current + "+" + next));
                    }

                    downloadHelper.QueryString.Add ("privat", Private ? "1" : "0");

                    downloadHelper.QueryString.Add ("firma", Company ? "1" : "0");

                    downloadHelper.QueryString.Add ("maxnum", Properties.Settings.Default.MaxNum.ToString (CultureInfo.InvariantCulture));

                    // The same credentials are given to both the target server and the proxy.
                    var credentials = provider.Properties.ProxyCredentials (downloadHelper.Credentials);
                    downloadHelper.Credentials = credentials;
                    downloadHelper.Proxy.Credentials = credentials;

                    var triedKeys = new List <string> ();
                    var result = new XmlDocument ();
                    var succeed = false;
                    // Each pass tries one untried key. The loop stops at the first parsed response
                    // or once as many keys have been tried as are configured.
                    while (!succeed && triedKeys.Count < provider.ApiKeys.Count) {
                        triedKeys.Add (provider.GetRandomApiKey (triedKeys));
                        // The stored keys are encrypted. The unprotected symmetric key is disposed
                        // right after decrypting, and Set replaces the key value from the previous
                        // attempt.
                        using (var helper = KeyContainerEx.SymmetricKey.GetUnprotected ())
                            downloadHelper.QueryString.Set ("key", Secure.DecryptSecretString (helper, triedKeys.Last ()));

                        byte[] data;
                        try {
                            data = downloadHelper.DownloadData (string.IsNullOrEmpty (provider.Properties.Uri) ? Properties.Settings.Default.Url : provider.Properties.Uri);
                        } catch (WebException ex) {
                            // Only a 403 response is treated as a rejected key and skipped. Any
                            // other web error leaves the loop and goes to the outer catch.
                            if (!(ex.Response is HttpWebResponse response) || response.StatusCode != HttpStatusCode.Forbidden) {
                                throw;
                            }

                            provider.Logger.Log ("TelSearch invalid key: " + triedKeys.Last (), Microsoft.Practices.Prism.Logging.Category.Warn, Microsoft.Practices.Prism.Logging.Priority.None);
                            continue;
                        }

                        var results = Encoding.UTF8.GetString (data);
                        // A rate-limited key answers with text instead of a failing status, so it
                        // is detected by content and skipped.
                        if (results.Contains ("Request limit exceeded")) {
                            provider.Logger.Log ("TelSearch request limit exceeded for key: " + triedKeys.Last (), Microsoft.Practices.Prism.Logging.Category.Warn, Microsoft.Practices.Prism.Logging.Priority.None);
                            continue;
                        }

                        try {
                            result.LoadXml (results);
                            succeed = true;
                            provider.Logger.Log ("TelSearch request succeeded for key: " + triedKeys.Last (), Microsoft.Practices.Prism.Logging.Category.Info, Microsoft.Practices.Prism.Logging.Priority.None);
                        } catch (XmlException) {
                            provider.Logger.Log ("TelSearch response xml parse error:\n" + results, Microsoft.Practices.Prism.Logging.Category.Exception, Microsoft.Practices.Prism.Logging.Priority.None);
                        }
                    }

                    // An empty document means that no attempt produced parsable XML, for example
                    // because every key was rejected or rate-limited.
                    if (result.ChildNodes.Count == 0) {
                        provider.Logger.Log ("TelSearch search problem: No working api key found", Microsoft.Practices.Prism.Logging.Category.Warn, Microsoft.Practices.Prism.Logging.Priority.None);
                        provider.RaiseErrorResults (Resource.SearchErrorNoWorkingKey);
                        return;
                    }

                    var nsManagerOut = XmlHelper.CreateNamespaceManager ();

                    var resultCount = result.SelectSingleNode ("//openSearch:totalResults", nsManagerOut);
                    var countResults = resultCount == null ? 0 : int.Parse (resultCount.FirstChild.Value);

                    var maxPerPageResult = result.SelectSingleNode ("//openSearch:itemsPerPage", nsManagerOut);
                    var maxPerPage = maxPerPageResult == null ? 0 : int.Parse (maxPerPageResult.FirstChild.Value);

                    // A missing count node reads as 0. Example: with totalResults 50 and
                    // itemsPerPage 20, an error naming 20 is raised, and the returned page is
                    // still delivered below.
                    if (countResults > maxPerPage) {
                        provider.RaiseErrorResults (string.Format (Resource.SearchErrorMoreResultsAvalilable, maxPerPage));
                    }

                    var stylesheet = XDocument.Load (Assembly.GetExecutingAssembly ().GetManifestResourceStream ("AddressProvider.TelSearchCHAddressProvider.ViewModels.TelSearchToJalneTro.xsl"));

                    var xslt = new XslCompiledTransform ();
                    xslt.SafeLoadWithEmbeddedImportFiles (stylesheet.CreateReader ());

                    var stream = new MemoryStream ();

                    var encoding = new UTF8Encoding ();

                    var xtw = new XmlTextWriter (stream, encoding);

                    // The stylesheet reshapes the response into the ContactList XML that is
                    // deserialized below.
                    xslt.Transform (result, xtw);

                    // Rewinds the stream so deserialization reads the transformed output from its
                    // start.
                    stream.Position = 0;
                    var buffer = stream.ToArray ();
                    encoding.GetString (buffer);

                    var contactList = XmlHelper.DeserializeNotStrict <ContactList> (stream);

                    provider.RaiseSearchResults (contactList.ContactItems);
                    provider.Logger.Log ("Finish search request (tel.search.ch)", Microsoft.Practices.Prism.Logging.Category.Info, Microsoft.Practices.Prism.Logging.Priority.None);
                }
            } catch (Exception ex) {
                // Any other failure is logged in full and shown to the user as a generic error.
                provider.Logger.Log ("TelSearch search exception: " + ex, Microsoft.Practices.Prism.Logging.Category.Exception, Microsoft.Practices.Prism.Logging.Priority.None);
                provider.RaiseErrorResults (Resource.SearchErrorNotKnown);
            } finally {
                // Runs on every path, including the early return above, so canSearch is reset and
                // the form is re-enabled.
                provider.RaiseEndSearch ();
            }
        }
    }
}
