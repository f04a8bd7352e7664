using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Newtonsoft.Json;
using JalneTro.Core.Helper;
using JalneTro.Core.WaitDialog;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Pipeline.Infrastructure;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using TemplatePipeline = JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Infrastructure;
using JalneTro.DynamicsCRM.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Dynamic;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Input;
using System.Xml.XPath;
using JalneTro.DynamicsCRM.View;
using JalneTro.DynamicsCRM.ViewModel;
using Configuration = JalneTro.Shared.DocumentFunction.Configuration;

// Das Modul wird über die Schnittstelle 'IFunctionModule' in JalneTro eingebunden. Es besitzt einen Eindeutige Bezeichner, eine Beschreibung
// des Konfigurationsschema als XSD, sowie eine Default XML Datei, einen Anzeigenamen, und verschiedene andere Eigenschaften.
//
// Nach der Aktivierung des Moduls in einer Vorlage, führt dieses Modul bei Erstellung von JalneTro-Dokumenten die Methode Execute auf, mit welcher
// das Dokument mittels ODATA in Dynamics365 hochgeladen wird.

namespace JalneTro.DynamicsCRM
{
	/// <summary>
	/// Hochladen des JalneTro-Dokuments unter Verwendung der Dynamics365 ODATA-Schnittstelle.
	/// </summary>
	[ModuleExport(DynamicsCRMModule.ModuleName, typeof(IFunctionModule))]
	[Export(typeof(IFunctionModule))]
	public class DynamicsCRMModule : BaseDocumentFunctionModule, TemplatePipeline.IDocumentFunction
	{
		/// <summary>
		/// Moduel Name
		/// </summary>
		public const string ModuleName = "DynamicsCRMModule";

		/// <summary>
		/// Konfigurationsschema im XSD Format.
		/// </summary>
		public override string ConfigurationSchema
			// liest das Konfigurationsschema als XSD aus dem Resourcen
			=> GetDefaultConfigurationFromResource("JalneTro.DynamicsCRM.Configuration.schema.xsd");

		/// <summary>
		/// Default-Konfiguration im XML Format.
		/// </summary>
		public override string DefaultConfiguration
			// liest die Default-Konfiguration als XML aus dem Resourcen
			=> GetDefaultConfigurationFromResource("JalneTro.DynamicsCRM.Configuration.defaultconfig.xml");

		/// <summary>
		/// Eindeutige, unveränderliche Identifikation.
		/// </summary>
		public override Guid Id
			=> Guid.Parse("cd48e7dc-e842-4795-ae53-f545c4a615dd");

		/// <summary>
		/// Name des Moduels.
		/// </summary>
		public override string Name
			=> ModuleName;

		/// <summary>
		/// Der Anzeigename des Moduls.
		/// </summary>
		public override string DisplayName
			=> Resources.Resources.DisplayName;

		/// <summary>
		/// Kurze Beschreibung des Moduls.
		/// </summary>
		public override string Description
			=> Resources.Resources.Description;

		/// <summary>
		/// Aktuelle Version des Moduls.
		/// </summary>
		public override string Version
			=> "1.0";

		/// <summary>
		/// IDs der Vorlagenarten, für welche das Modul verwendet wird.
		/// </summary>
		public override Guid[] MetaTemplateIds
			=> new[] { WordTemplate.ID, WordLayoutTemplate.ID, WordVirtualTemplate.ID, WordStyleTemplate.ID };

		// Liste der Benutzerkommandos.
		private static readonly List<DocumentFunctionUserCommand> DynamicsCRMUserCommands = new List<DocumentFunctionUserCommand>
		{
			new DocumentFunctionUserCommand
			{
				Command = "DynamicsCRMUpdateCommand",
				Image = GetPNGBytes(Resources.Resources.dynamics_icon),
				Name = "DynamicsCRMUpdateCommand",
				Label = Resources.Resources.SaveCommandTitle,
				Shortcut = new Shortcut
				{
					Key = Key.D,
					Modifiers = ModifierKeys.Alt
				}
			}
		};

		/// <summary>
		///  Diese Sammlung definiert das Benutzerkommando 'DynamicsCRMUpdateCommand', mit welchem das Modul das Speichern
		///  im Backstage bedient.
		/// </summary>
		public override IEnumerable<DocumentFunctionUserCommand> UserCommands
			=> DynamicsCRMUserCommands;

		/// <summary>
		/// Eindeutige Identifikation in Form einer Zeichenkette.
		/// </summary>
		string TemplatePipeline.IDocumentFunction.Id => Id.ToString();

		/// <summary>
		/// Ausführung des Moduls Dynamics365/CRM-Schnittstelle im Backstage.
		/// </summary>
		public override ExecutionResult Execute(TemplatePipeline.CreationContext context, TemplatePipeline.ContentContainer content, string configuration)
		{
			var args = context.GetService<IDocumentFunctionArgs>();

			// das vom Anwender durchgeführte Benutzerkommando feststellen	
			var command = GetCommand(context);
			if (command == null)
			{
				Trace.TraceWarning($"{Name}: Missing command");
				// Without a command nothing is done and OK lets the pipeline go on.
				return ExecutionResult.OK();
			}

			// das vom Benutzer ausgeführte Kommando auswerten.
			if (command == "DynamicsCRMUpdateCommand")
			{
				var httpResult = string.Empty;
				try
				{
                    Trace.TraceInformation("CRM invoked - loading DocPart, Config, Arguments...");

					// Konfiguration laden
					var configResult = CreateConfiguration(GetCurrentConfiguration(configuration), false);
					// Without a valid configuration the pipeline is cancelled and the
					// configuration messages are passed on.
					if (configResult.Value == null)
					{
						return ExecutionResult.Cancelled().Merge(configResult);
					}

                    // Document-Part-Data laden
					var listData = content.GetCurrentTemplateData<ICustomXmlStore>()
									.GetCustomXmlPart<JalneTroDocumentPart>();

					// Only the name part of the path is kept, so for "C:\Docs\Brief.docx" it
					// becomes "Brief.docx".
					var fileName = Path.GetFileName(args.FileName);

					// die Parameter des Annotation-Objekts vorbereiten
					var annotationData = new AnnotationDataBuilder(configResult.Value.Xml, args.Arguments, listData.Content, fileName);

                    // Dialog anzeigen?
                    var showDialog = false;
					var configShowDialog = configResult.Value.Xml.XPathSelectElement("//ShowDialog");
					// The comparison ignores case, so "True" and "TRUE" also turn on the dialog; a
					// missing element or any other value leaves it off.
					if (configShowDialog != null && configShowDialog.Value.ToLowerInvariant() == "true")
                    {
                        showDialog = true;
                    }

                    // wird false, wenn der Benutzer den Dialog abbricht - der Upload wird dann nicht gestartet
                    var abort = true;
					
                    if (showDialog)
                    {
                        Trace.TraceInformation("Invoke CRM Dialog, because config has ShowDialog with 'true'");

						// Subject, NoteText und FileName für den Dialog vom AnnotationBuilder entgegennehmen,
						// im Dialog anzeigen und den neuen Benutzer-Input in den AnnotationBuilder überschreiben 
                        var dialog = new Dialog();
						var dialogViewModel = (DialogViewModel) dialog.DataContext;

						// Subject, NoteText und FileName im View Dialog anzeigen (aus dem AnnotationBuilder entnommen)
						dialogViewModel.FileName = annotationData.AnnotationFileNameSourceValue;
						dialogViewModel.Subject = annotationData.AnnotationSubjectSourceValue;
						dialogViewModel.NoteText = annotationData.AnnotationNoteTextSourceValue;

						// Dialog anzeigen und User-Input
						var result = DialogHelper.ShowDialog(dialog, args.WindowHandle);

                        // User drückt Weiterleiten-Button
						if (result.HasValue && result.Value)
						{
							// Benutzer Input FileName, Subject und NoteText im AnnotationBuilder persistieren...
							annotationData.AnnotationFileNameSourceValue = dialogViewModel.FileName;
							annotationData.AnnotationSubjectSourceValue = dialogViewModel.Subject;
							annotationData.AnnotationNoteTextSourceValue = dialogViewModel.NoteText;
						}
						else
						{
							// The flag named abort is inverted: true means go on with the upload,
							// false means the user closed or cancelled the dialog, so only the
							// false case skips DoUpload.
							abort = false;
						}
					}

                    // User hat Weiterleiten-Button gedrückt oder Dialog ist nicht aktiviert
					if (abort)
                    {
                        // The wait dialog only starts when the upload is actually going to run.
                        WaitDialogController.Start(Resources.Resources.WaitDialogMessageSave, args.WindowHandle);

						// jetzt mit den eingegebenen Parameter aus dem Dialog-Input den Upload in die Annotation starten
						httpResult = DoUpload(args, content.GetCurrentTemplateData<byte[]>(), annotationData, configResult.Value, httpResult);
                    }
                    else
                    {
                        Trace.TraceInformation("DynamicsCRMModule was canceled by the user.");
                    }
                }
                catch (Exception ex)
                {
                    DialogHelper.MessageBox(args.WindowHandle,
                        Resources.Resources.ErrorMessage,
                        Resources.Resources.ErrorTitle, DialogHelper.MessageBoxOptions.OkOnly);

                    // httpResult is still empty here when the failure came before or inside
                    // DoUpload, because it is only assigned after DoUpload returns.
                    var message = $"DynamicsCRMModule: Error uploading file {ex}. \r\n HTTP Result {httpResult}";
                    return ExecutionResult.Cancelled()
                                            .AddError(message, message);
                }
                finally
                {
                    // Runs on every exit path, including the dialog-cancel and error returns, so
                    // Stop is reached even when Start was never called.
                    WaitDialogController.Stop();
                }

                // jetzt die Pipeline abbrechen, damit JalneTro das Dokument nicht lokal abspeichert.
				return ExecutionResult.Cancelled();
			}

			// Commands other than the upload command pass through with OK so that other modules or
			// the normal save can handle them.
			Trace.WriteLine($"{Name}: Command '{command}' not handled");
			return ExecutionResult.OK();
		}

		/// <summary>
		/// Upload der Annotation aus dem Annotation-Builder
		/// </summary>
		private static string DoUpload(IDocumentFunctionArgs arguments, byte[] content, AnnotationDataBuilder data, Configuration config, string webClientResult)
        {
			// Filename wird für den Upload verwendet: Die Extension bestimmt in der Annotation den mimetype und
			// sollte deshalb für das .docx auch einen passenden Wert haben.
			var modifiedFileName = data.AnnotationFileNameSourceValue;

			// wenn der Filename keine Extension hat, wird diese anhand der Anwendung ergänzt.
			if (Path.GetExtension(modifiedFileName) == string.Empty)
			{
				// Senders other than the three listed leave the name without an extension.
				switch (arguments.Sender)
				{
					case SenderType.Word:
						// An existing extension is kept as it is, so "Bericht.pdf" stays unchanged
						// and "Bericht" becomes "Bericht.docx".
						modifiedFileName = $"{modifiedFileName}.docx";
						break;
					case SenderType.Excel:
						modifiedFileName = $"{modifiedFileName}.xlsx";
						break;
					case SenderType.PowerPoint:
						modifiedFileName = $"{modifiedFileName}.pptx";
						break;
				}
			}

			// Zeichen im Filename auf Valid-Zeichen untersuchen:
			modifiedFileName = FileHelper.ReplaceInvalidFilenameChars(modifiedFileName);

			Trace.TraceInformation("CRM upload invoked with Subject '{0}', NoteText '{1}', RefType '{2}', RefId '{3}',  - valid - FileName '{4}'",
								   data.AnnotationSubjectSourceValue, 
								   data.AnnotationNoteTextSourceValue,
			                       data.ReferenceObjectTypeName, data.ReferenceObjectId, modifiedFileName);
			
            // POST
            if (data.HasReferenceObjectData())
            {
                // da wir im Dynamic-typing C# programmieren, können die Parameter-Namen (im JSON) dynamisch erstellt werden
                dynamic annotationObject = new ExpandoObject();

				// die Annotation
				if (!string.IsNullOrWhiteSpace(data.AnnotationSubjectSourceValue))
				{
					annotationObject.Subject = data.AnnotationSubjectSourceValue;
				}
                else
                {
                    // Without a subject the file name without its extension is used, so for
                    // "Offerte.docx" the subject becomes "Offerte".
                    annotationObject.Subject = Path.GetFileNameWithoutExtension(modifiedFileName);
				}

                // NoteText is only set when it has content; otherwise the property stays off the
                // ExpandoObject and out of the JSON.
                if (!string.IsNullOrWhiteSpace(data.AnnotationNoteTextSourceValue))
                {
                    annotationObject.NoteText = data.AnnotationNoteTextSourceValue;
                }
                
                // The whole file goes into the JSON body as Base64, so the request grows by about
                // a third: 3 MB of document give about 4 MB of text.
                annotationObject.DocumentBody = Convert.ToBase64String(content);
                annotationObject.FileName = modifiedFileName;

                // ExpandoObject-Name und Id für den Link auf den Entity-Record der Referenz
                dynamic annotationLink = new ExpandoObject();
                annotationLink.LogicalName = data.ReferenceObjectTypeName;
                annotationLink.Id = data.ReferenceObjectId;
                annotationObject.ObjectId = annotationLink;

                // die Verweisart auf den Entity-Record angeben
                annotationObject.ObjectTypeCode = annotationLink.LogicalName;

                // Serialisieren als JSON
                dynamic json = JsonConvert.SerializeObject(annotationObject);

                // The whole configuration XML is handed over, from which the organization service
                // address is built.
                var organizationUrl = ODataUriBuilder.OrganizationService(config.Xml.ToString());
                var url = organizationUrl + "/AnnotationSet";

                Trace.TraceInformation($"Invoke uploading to CRM to URL '{url}' with DefaultCredentials");

                // Invoke REST Interface
                var webClient = new WebClient { UseDefaultCredentials = true };
                webClient.Headers.Add(HttpRequestHeader.ContentType, "application/json");
                // UploadData throws a WebException on a non-success HTTP status, so the catch
                // block in Execute shows the error and returns Cancelled with the error message.
                dynamic response = webClient.UploadData(url, "POST", Encoding.UTF8.GetBytes(json));

                // The response body is returned as text; when no reference data exists, the value
                // passed in is returned unchanged.
                webClientResult = Encoding.UTF8.GetString(response);
            }
            else
            {
                Trace.TraceError("CRM RefData is missing");

				// A missing reference only shows a message; nothing is thrown, so Execute still
				// returns Cancelled without an error result.
				DialogHelper.MessageBox(arguments.WindowHandle,
                    Resources.Resources.ErrorMessage,
                    Resources.Resources.ErrorTitle, DialogHelper.MessageBoxOptions.OkOnly);
            }

            return webClientResult;
        }
    }
}
