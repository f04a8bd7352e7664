/*
 * Restarts the running WPF application and creates Outlook and Word automation objects through
 * NetOffice. RestartJalneTro launches the application's executable again with /ForceRestart and
 * the current pid, plus an optional datasource and the re-quoted original arguments, then shuts
 * the current instance down on its dispatcher thread. The Office helpers copy the calling thread's
 * culture into NetOffice settings before creating objects. The async variants create the object on
 * a thread-pool thread and pass null to the callback on failure.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace JalneTro.Core.Helper
{
    public static class ApplicationHelper
    {
        /// <summary>
        /// The new process is started before shutdown, and Process.Start does not wait for it.
        /// Example: pid 4242 with a datasource gives "/ForceRestart 4242 /DatasourceId " followed
        /// by the Guid in its default hyphenated form.
        /// </summary>
        public static void RestartJalneTro(bool keepArguments=false, Guid? newDatasource=null)
        {
            int pid = Process.GetCurrentProcess().Id;
            Trace.TraceInformation("Restarting JalneTro (pid: {0}, new datasource: {1})", pid, newDatasource);
            var arguments = "/ForceRestart " + pid;
            if (newDatasource != null)
            {
                arguments += " /DatasourceId " + newDatasource;
            }
            if (keepArguments)
            {
                // Skip(1) drops the executable path. Each remaining argument is re-quoted so the
                // new process parses the same values.
                Environment.GetCommandLineArgs().Skip(1).ToList().ForEach(x => arguments += (" " + QuoteArgument(x)));
            }
            Process.Start(Application.ResourceAssembly.Location, arguments);
            if (Application.Current != null)
            {
                // Shutdown has to run on the application's dispatcher thread, so a call from
                // another thread is queued there with BeginInvoke.
                if (Application.Current.CheckAccess())
                {
                    Application.Current.Shutdown();
                }
                else
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Application.Current.Shutdown();
                    }));
                }
            }
            else
                Trace.TraceWarning("Restart ended in an edge case: Application.Current was null, so the code couldn't Shutdown the WPF App. Maybe it is already 'closed'?");
        }

        /// <summary>
        /// Quotes an argument using the Windows command-line escaping rules. Backslashes are
        /// doubled only before a quote or before the closing quote, and each quote gets one
        /// escaping backslash. Example: a"b becomes "a\"b", x\y z\ becomes "x\y z\\", and an empty
        /// argument becomes "". An argument with no space, tab or quote is returned unchanged.
        /// </summary>
        private static string QuoteArgument(string arg)
        {
            if (arg.Length > 0 && arg.IndexOfAny(new[] { ' ', '\t', '"' }) < 0)
                return arg;
            var sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in arg)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                sb.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                sb.Append(c);
                backslashes = 0;
            }
            sb.Append('\\', backslashes * 2).Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// Prefers a running Outlook. If GetActiveInstance throws, it tries to start a new
        /// instance, and returns null if both attempts fail.
        /// </summary>
        public static NetOffice.OutlookApi.Application OutlookApplication
        {
            get
            {
                NetOffice.Settings.ThreadCulture = Thread.CurrentThread.CurrentCulture;
                try
                {
                    return NetOffice.OutlookApi.Application.GetActiveInstance() ?? new NetOffice.OutlookApi.Application();
                }
                catch (Exception e)
                {
                    Trace.TraceError(e.ToString());

                    try
                    {
                        return new NetOffice.OutlookApi.Application();
                    }
                    catch (Exception exception)
                    {
                        Trace.TraceError("Cannot open outlook: " + exception);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Returns null on failure, whereas CreateWordApplication lets exceptions propagate.
        /// </summary>
        public static NetOffice.OutlookApi.Application CreateOutlookApplication()
        {
            NetOffice.Settings.ThreadCulture = Thread.CurrentThread.CurrentCulture;
            try
            {
                return new NetOffice.OutlookApi.Application();
            }
            catch (Exception exception)
            {
                Trace.TraceError(exception.ToString());
            }
            return null;
        }

        /// <summary>
        /// The callback runs on a thread-pool thread. Creation already catches its own errors, so
        /// this catch only sees exceptions thrown by the callback itself, which is then called a
        /// second time with null.
        /// </summary>
        public static void GetOutlookApplicationAsync(Action<NetOffice.OutlookApi.Application> callback)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(a =>
            {
                try
                {
                    callback(CreateOutlookApplication());
                }
                catch (Exception exception)
                {
                    Trace.TraceError("Cannot open word: " + exception);
                    callback(null);
                }
            });
        }

        public static NetOffice.WordApi.Application CreateWordApplication()
        {
            NetOffice.Settings.ThreadCulture = Thread.CurrentThread.CurrentCulture;
            return new NetOffice.WordApi.Application();
        }

        /// <summary>
        /// Exceptions from creating Word are caught here and reported to the callback as null.
        /// </summary>
        public static void GetWordApplicationAsync(Action<NetOffice.WordApi.Application> callback)
        {
            ThreadPool.QueueUserWorkItem(a =>
            {
                try
                {
                    callback(CreateWordApplication());
                }
                catch (Exception exception)
                {
                    Trace.TraceError("Cannot open word: " + exception);
                    callback(null);
                }
            });
        }
    }
}
