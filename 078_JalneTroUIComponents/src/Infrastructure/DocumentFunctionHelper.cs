using System;
using System.Diagnostics;
using System.Windows;
using FontAwesome.WPF;
using JalneTro.UI.Components.Shared.MessageBox;

namespace JalneTro.UI.Components.Infrastructure
{
	public static class DocumentFunctionHelper
	{
		/// <summary>
		/// Runs a configuration command of a document function; a failure is traced and shown over
		/// the window instead of ending the program.
		/// </summary>
		public static void ExecuteDFCommandSafely(Window owner, string documentFunctionName, Guid documentFunctionId, string commandText, Action command)
		{
			try
			{
				command();
			}
			catch (Exception e)
			{
				Trace.TraceError($"Command '{commandText}' of document function {documentFunctionName} ({documentFunctionId}) failed: {e}");
				owner.ShowMessageAsync(documentFunctionName, commandText + "\r\n" + e.Message, FontAwesomeIcon.ExclamationCircle);
			}
		}
	}
}
