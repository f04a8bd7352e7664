/*
 * A one-way WPF value converter that turns a pipeline content container into the root element of a
 * flat OPC XML rendering of its package, so a bound view can show the whole document as one XML
 * tree.
 */
using System;
using System.Globalization;
using System.IO.Packaging;
using System.Windows.Data;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using TemplatePipeline = JalneTro.DocumentEngine.Pipeline.TemplatePipeline;

namespace JalneTro.DocumentFunction.Debugger.Converters
{
	public class DocumentDataToXElementConverter: IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is TemplatePipeline.ContentContainer container)
			{
				Package pkg = null;

				// Word templates and Outlook content share the word-processing container. Any
				// unlisted content type throws instead of returning a value.
				switch (container.ContentType)
				{
					case "Word Template":
					case "Outlook Content":
						pkg = container.GetCurrentTemplateData<WordProcessingDocContainer>(true).Document.Package;

						break;
					case "PowerPoint Template":
						pkg = container.GetCurrentTemplateData<PowerPointDocContainer>(true).Document.Package;

						break;
					case "Excel Template":
						pkg = container.GetCurrentTemplateData<ExcelDocContainer>(true).Document.Package;

						break;
					default:
						throw new NotSupportedException($"Content of type {container.ContentType} is not supported by the debugger");
				}

				return OpcHelper.OpcToFlatOpc(pkg).Root;
			}

			// Input that is not a container yields a plain message string rather than an element,
			// so the binding shows text instead of failing.
			return "value is not a ContentContainer";
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
