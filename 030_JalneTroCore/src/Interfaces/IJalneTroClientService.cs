using System;
using System.Collections.Generic;
using System.ServiceModel;
using JalneTro.Core.JalneTroService;
using JalneTro.DocumentEngine.Documents;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Enum;
using CreationMode = JalneTro.Shared.Document.Pipeline.CreationMode;

namespace JalneTro.Core.Interfaces
{
    /// <summary>
    /// The service the running client offers the Office add-ins over a named pipe (see
    /// JalneTroClientServiceProxy). Long running commands answer through
    /// <see cref="IJalneTroClientServiceCallback"/>. The add-ins send their document arguments as
    /// <see cref="DocumentFunctionArgs"/>.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IJalneTroClientServiceCallback))]
    [ServiceKnownType(typeof(DocumentFunctionArgs))]
    public interface IJalneTroClientService
    {
        [OperationContract]
        void OpenMainWindow();

        /// <summary>
        /// True once the client's repository has synchronized at least once.
        /// </summary>
        [OperationContract]
        bool Ping();

        [OperationContract]
        List<Language> GetLanguages();

        [OperationContract]
        Dictionary<Guid, string> GetCurrentCampaignTemplates(SenderType type, int docLcid, Guid profileId);

        [OperationContract]
        IEnumerable<(Guid id, string name, bool isFavorite)> GetCurrentEMailTemplates();

        [OperationContract]
        void OpenMailTemplate(Guid templateId, IntPtr windowHandle);

        [OperationContract]
        DocumentBasicData GetDocumentBasicData(IDocumentFunctionArgs args);

        [OperationContract]
        JalneTro.Core.JalneTroService.Profile GetProfile(Guid profileId);

        [OperationContract]
        int GetCurrentEmailLanguageId();

        [OperationContract]
        void InvokeViaUriArgs(string uri);

        [OperationContract]
        byte[] GetPreviewByPublishedId(Guid id);

        [OperationContract]
        string AddSubTemplate(string document, Guid targetId);

        [OperationContract]
        ProfileListChangeArgs GetProfileList(Guid? templateId);

        /// <summary>
        /// Answers through <see cref="IJalneTroClientServiceCallback.OnGetSignaturePackage"/>.
        /// </summary>
        [OperationContract]
        void GetSignaturePackage(Guid templateId);

        [OperationContract]
        void SaveTemplateData(Guid templateId, BlobTypeEnum blobType, string contentType, byte[] data);

        [OperationContract]
        void UpdateTemplateConfiguration(TemplateIds templateId, Guid documentFunctionId, string configuration);

        /// <summary>
        /// Runs the commands of the arguments; the result comes back through the callback.
        /// </summary>
        [OperationContract]
        void CommandDelegate(IDocumentFunctionArgs args);

        [OperationContract]
        Template GetCurrentCampaignTemplate(SenderType application, int lcid);

        [OperationContract]
        byte[] GetTemplateData(Guid id, BlobTypeEnum blobType);

        [OperationContract]
        bool IsCampaignAvailable(Guid profileId, SenderType application, int lcid);

        [OperationContract]
        DocumentColorMode GetAvailableColorModes(TemplateIds templateId, Guid? profileId, CreationMode mode);

        [OperationContract]
        IEnumerable<SecurityAccount> FindJalneTroUserOrGroups(string searchTerm, int maxCount, bool includeUsers, bool includeGroups);

        [OperationContract]
        bool IsOnline();

        [OperationContract]
        bool IsOnPremises();

        [OperationContract]
        JalneTro.Shared.Repository.SnippetContainer<SnippetData, JalneTro.Core.JalneTroService.Snippet, SnippetGroup> GetAllSnippets(bool alwaysIncludeDesignerSnippets);

        [OperationContract]
        byte[] GetSnippetData(Guid id);

        [OperationContract]
        void SaveSnippets(params JalneTro.Core.JalneTroService.Snippet[] snippets);

        [OperationContract]
        void SaveSnippetGroups(params SnippetGroup[] groups);

        [OperationContract]
        User GetUser();

        [OperationContract]
        void SaveSnippetData(Guid id, SnippetType type, int lcid, byte[] data, string contentType, string encoding);

        [OperationContract]
        void ClearSnippetData(Guid id);

        [OperationContract]
        void DeleteSnippets(Guid[] ids);

        [OperationContract]
        void DeleteSnippetGroups(Guid[] ids);

        [OperationContract]
        void SetSnippetFavorite(Guid snippetId, bool isFavorite);
    }

    /// <summary>
    /// What the client calls back on the add-in that sent a command. All calls are one-way.
    /// </summary>
    public interface IJalneTroClientServiceCallback
    {
        /// <summary>
        /// The document functions changed the custom XML parts: the new parts as XML, the commands
        /// that ran, their settings and whether the command was cancelled or failed.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void OnCustomDocumentXmlPartChanged(string[] cxmlParts, string[] commands, IDictionary<string, string> settings, bool cancel);

        [OperationContract(IsOneWay = true)]
        void OnGenerateDocument(string outputXml, string themePath, bool cancel);

        [OperationContract(IsOneWay = true)]
        void OnGetSignaturePackage(byte[] data);
    }
}
