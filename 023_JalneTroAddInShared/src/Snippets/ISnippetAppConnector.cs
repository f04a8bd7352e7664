/*
 * Abstracts the Office host for snippet work. Insert takes raw snippet bytes with their type,
 * content type and encoding and returns a success flag, while PostProcess takes pairs of snippet
 * metadata and bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using DocumentFormat.OpenXml.Packaging;
using JalneTro.AddIn.Shared.Word;
using JalneTro.Core.JalneTroService;
using JalneTro.Shared.Enum;
using NetOffice.OfficeApi.Enums;
using NetOffice.WordApi.Enums;
using NetOffice.WordApi;
using NetOffice.ExcelApi.Enums;
using NetOffice.ExcelApi;
using NetOffice.PowerPointApi.Enums;
using NetOffice.PowerPointApi;

namespace JalneTro.AddIn.Shared.Snippets
{
    public interface ISnippetAppConnector
    {
        bool IsDesignMode { get; }

        bool Insert(string type, string contentType, string encoding, byte[] data);

        void PostProcess(List<(SnippetData SnippetData, byte[] Data)> snippetDataList);

        string GrabOpenXmlIncludingImagePart(System.Windows.IDataObject dataObject);

        IntPtr GetActiveOfficeWindow();

        /// <summary>
        /// The nullable return lets an implementation report that no LCID was found for the range.
        /// </summary>
        global::System.Nullable<int> GetRangeLcid();

        bool InsertLink(Guid id);

        bool CreateNewPageAtTheEnd();

        /// <summary>
        /// The returned IDisposable bounds an edit under the given undo action name; disposing it
        /// closes that scope.
        /// </summary>
        IDisposable GetEditScope(String undoActionName);

        int GetDocumentLcid();

        string SnippetMarker();

        void ClearWord(int usedLength);

        (bool success, string) GetSelectedOrBehindCurosrText(int max);
    }
}
