namespace JalneTro
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Runtime.ExceptionServices;
  using System.Runtime.InteropServices;
  using System.Windows;

  using JalneTro.Core;
  using JalneTro.Core.Diagnostics;
  using JalneTro.Core.Diagnostics.Reporting;
  using JalneTro.Shared.Helper;

  /// <summary>
  /// Interaction logic for App
  /// </summary>
  public partial class App
  {
    #region Methods

    /// <summary>
    /// Attaches the calling process to the console of the given process
    /// </summary>
    /// <param name="processId">Process id</param>
    /// <returns>done</returns>
    [DllImport("Kernel32.dll")]
    public static extern bool AttachConsole(int processId);

    /// <summary>
    /// Returns true when the process must stop right after parsing: help was asked for or the
    /// arguments could not be parsed. Help is raised as an ArgumentException so both cases share
    /// the same print path below.
    /// </summary>
    private static bool ProgramArgsHandler(
      IEnumerable<String> args,
      out ProgramArgs cmd)
    {
      cmd = null;

      try
      {
        cmd = ProgramArgs.Commands(args);

        if (cmd.Help)
        {
          throw new ArgumentException();
        }

        //// gracefully close previous instance of JalneTro
        if (cmd.ForceRestart != null)
        {
          try
          {
            // ForceRestart carries the id of an earlier instance; it gets up to 10000 ms to exit
            // on its own before it is killed. Any failure here, such as the process already being
            // gone, is ignored.
            var process = Process.GetProcessById((int)cmd.ForceRestart);
            if (!process.WaitForExit(10000))
            {
              process.Kill();
            }
          }
          catch
          {
          }
        }
      }
      catch (Exception e)
      {
        // Attaching to the parent console (-1) lets a GUI process write help text to the shell it
        // was started from; attaching with 0 afterwards ends that step.
        AttachConsole(-1);
        //// we need to print here
        Console.Write(ProgramArgs.GetHelpText());

        //// only those exceptions printed, which are not intended - "help" implemented as exception
        if (!(e is ArgumentException))
        {
          // Only unexpected parse errors add their message stack; the help request itself prints
          // just the help text.
          Console.WriteLine(e.ToMessageStack());
        }

        AttachConsole(0);
        return true;
      }

      return false;
    }

    /// <summary>
    /// Gets called on first chance exception
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="firstChanceExceptionEventArgs">event args</param>
#pragma warning disable AvoidUnusedParameters
    // ReSharper disable UnusedParameter.Local
    private static void CurrentDomainOnFirstChanceException(
      object sender,
      FirstChanceExceptionEventArgs firstChanceExceptionEventArgs)
// ReSharper restore UnusedParameter.Local
#pragma warning restore AvoidUnusedParameters
    {
    }

    /// <summary>
    /// Event-Handler current CLR domain unhandled Exception
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="unhandledExceptionEventArgs">event args</param>
    private static void CurrentDomainOnUnhandledException(
      object sender,
      UnhandledExceptionEventArgs unhandledExceptionEventArgs)
    {
      // An unhandled exception is dumped and pending error reports are sent immediately, and trace
      // output is flushed before the process exits with code 0.
      ExceptionDumper.DumpException(unhandledExceptionEventArgs.ExceptionObject as Exception, true);

      ErrorReporter.ReportPendingErrors(ErrorReportingTime.Immediately);

      Trace.Flush();
      Environment.Exit(0);
    }

    /// <summary>
    /// Visibility-Bugfix: don't-close-system-traytooltip-after-killing-module
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">event args</param>
    private static void CurrentDomain_ProcessExit(object sender, EventArgs e)
    {
      try
      {
        // The tray icon is hidden and disposed on process exit so it does not stay visible in the
        // tray after the process is gone.
        Core.NotifyIcon.Visible = false;
        Core.NotifyIcon.Dispose();
        Trace.Flush();
      }
      catch
      {
      }
    }

    #endregion
  }
}
