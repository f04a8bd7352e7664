using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using JalneTro.Core.Helper;
using JalneTro.Core.WaitDialog;

namespace JalneTro.Core.IPC
{
    /// <summary>
    /// Starts the desktop client through its registered protocol and waits until it answers a ping.
    /// All state is static and shared by every caller in the process.
    /// </summary>
    public class ClientHostLauncher
    {
        /// <summary>
        /// Starts signaled so the first caller passes. A launching caller resets it so that others
        /// block, and the outer finally always sets it again.
        /// </summary>
        private static readonly ManualResetEvent WaitHandle = new ManualResetEvent(true);

        /// <summary>
        /// Once set by a failed wait, every later StartAndWaitForRunningHost throws at once until
        /// Continuous clears it.
        /// </summary>
        public static bool Abort { get; set; }

        public static void Continuous()
        {
            Abort = false;

            WaitHandle.Set();
        }

        public static void StartAndWaitForRunningHost()
        {
            try
            {
                try
                {
                    // Only synchronized access after the application ended and not while the user has not responded or the host is already started.
                    Thread.BeginCriticalRegion();

                    // wait for the host to be up and running
                    WaitHandle.WaitOne();

                    // abort ConnectToHost
                    if (Abort)
                        throw new HostNotAvailableException("Host not installed or activation is aborted");

                    // block other callers until the host is started
                    WaitHandle.Reset();
                }
                finally
                {
                    Thread.EndCriticalRegion();
                }

                // Failing here does not set Abort, so released callers check the installation
                // again themselves.
                ThrowIfHostNotInstalled();

                // Start the host and wait for it to boot up (this gives the installation a chance)
                StartHost();

                // wait till the host is up and running - throws if not
                WaitTillHostIsRunning();
            }
            finally
            {
                // Runs on every path, including the throws above, so blocked callers are never
                // left waiting.
                WaitHandle.Set();
            }
        }

        private static void ThrowIfHostNotInstalled()
        {
            // is the host installed?
            if (IsJalneTroClientInstalled() == false)
            {
                Trace.TraceWarning("No JalneTro client installed");

                // abort any clienthost activation if the host is not installed!
                // this can happen when online hosting is selected but no client is installed:
                // Forbid standalone running the host or installing the client
                throw new HostNotAvailableException("Host not installed or activation is aborted");
            }
        }

        /// <summary>
        /// Gibt an, ob die Hostapplikation (die Hauptanwendung) JalneTro aktuell läuft.
        /// </summary>
        /// <returns>True, bei laufender Hauptanwendung JalneTro; ansonsten False.</returns>
        public static bool IsHostUpAndRunning()
        {
            // Technisch die schnellste Möglichkeit den lokalen Client festzustellen
            try
            {
                // IsHostUpAndRunning method should return false immediately 
                // after an exception is thrown.  
                using (var proxy = new JalneTroClientServiceProxy(new EmptyJalneTroClientServiceCallback(), false))
                {
                    // Any exception, such as no listener on the pipe or a timeout, counts as not
                    // running.
                    return proxy.Ping();
                }
            }
            catch (Exception)
            {
                Trace.TraceInformation("No running JalneTro client");
            }
            return false;
        }

        /// <summary>
        /// Installed means a non-empty default value of Software\Classes\JalneTro, looked up under
        /// HKLM first and then under HKCU. Registry errors count as not installed.
        /// </summary>
        public static bool IsJalneTroClientInstalled()
        {
            try
            {
                // Wenn es die Protocol Registrierung nicht gibt, dann sind Hauptcontroller und Client nicht installiert
                var keyValue = string.Empty;
                // Information aus "Local Machine"
                var key = Registry.LocalMachine.OpenSubKey(@"Software\Classes\JalneTro");
                if (key != null)
                {
                    keyValue = key.GetValue("") as string;
                }

                if (string.IsNullOrEmpty(keyValue) == false)
                    return true;

                // wenn hier nichts im "LocalMachine" steht, checken wir auch noch den "Current User"
                key = Registry.CurrentUser.OpenSubKey(@"Software\Classes\JalneTro");
                if (key != null)
                {
                    keyValue = key.GetValue("") as string;
                }

                return !string.IsNullOrEmpty(keyValue);
            }
            catch (Exception e)
            {
                Trace.TraceError("IsJalneTroClientInstalled error: {0}", e);
                return false;
            }
        }

        /// <summary>
        /// Startet den Hauptcontroller über das priotokoll Jalnetro.
        /// </summary>
        /// <returns>True, wenn erfolgt false wenn das Starten nicht möglich ist.</returns>
        private static bool StartHost()
        {
            var startHostResult = false;
            try
            {
                // The launch runs on a background thread that is joined at once, so StartHost
                // blocks through up to 5 attempts.
                var startThread = new Thread(() =>
                {
                    try
                    {
                        var cnt = 5;
                        do
                        {
                            var startInfo = new ProcessStartInfo
                            {
                                FileName = "jalnetro:hidden&silent"
                            };
                            var process = new Process { StartInfo = startInfo };
                            var bStarted = process.Start();
                            Trace.TraceInformation("StartHost result:" + bStarted);
                            try
                            {
                                // wait for it to become idle 
                                process.Refresh();
                                // Waits at most 3000 ms, and a timeout still ends the loop.
                                // InvalidOperationException here, such as when no process is
                                // associated, costs one attempt.
                                process.WaitForInputIdle(3000);
                                cnt = 0; //ok, it's done. stop this thread
                            }
                            catch (InvalidOperationException ioe)
                            {
                                Trace.TraceWarning("StartHost iteration {0} - WaitForInputIdle error: {1}", cnt, ioe);
                                cnt--;
                            }
                        }
                        while (cnt > 0);

                    }
                    catch (Exception e)
                    {
                        Trace.TraceError("StartHost thread error: {0}", e);
                    }
                })
                {
                    IsBackground = true
                };
                startThread.Start();
                startThread.Join();
                // True whenever the thread finished, whether or not the client actually started.
                // Errors inside the thread are only traced.
                startHostResult = true;
            }
            catch (Exception e)
            {
                Trace.TraceError("StartHost error: {0}", e);
            }

            return startHostResult;
        }

        /// <summary>
        /// Wartet die Prozesslaufzeit für den Haupt- und NebenControler (Client) ab,
        /// wenn diese ordungsgemäß beendet werden und kein Timeout entsteht.
        /// </summary>
        private static void WaitTillHostIsRunning()
        {
            // wait till host is running
            try
            {
                // exit this loop as soon as the host has been started
                if (IsHostUpAndRunning())
                    return;

                WaitDialogController.Start(Resources.JalneTroLaunch, IntPtr.Zero, Resources.QuestionJalneTroStarting, Resources.ButtonSkip, false);

                var waitThread = new Thread(() =>
                {
                    // Pings every 500 ms until the host answers or the dialog is closed via its
                    // skip button.
                    while (IsHostUpAndRunning() == false && WaitDialogController.IsRunning)
                    {
                        Thread.Sleep(500);
                    }
                    WaitDialogController.Stop(true, true);
                })
                {
                    IsBackground = true
                };
                waitThread.SetApartmentState(ApartmentState.STA);
                waitThread.Start();

                waitThread.Join();

                WaitDialogController.Stop(true, true);

                // exit this loop as soon as the host has been started
                if (IsHostUpAndRunning() == false)
                {
                    throw new Exception("cannot start host.");
                }
            }
            catch (Exception ex)
            {
                // Any failure here, including a skipped dialog, sets Abort so that later callers
                // fail fast until Continuous is called.
                Abort = true;
                Trace.TraceError("StartHost error: {0}", ex);
                throw new HostNotAvailableException("Host not running:", ex);
            }
        }

        /// <summary>
        /// Versucht innerhalb der angegebenen Zeit JalneTro zu starten
        /// </summary>
        /// <param name="timoutInMilliseconds"></param>
        public static Task<bool> WaitUntilJalneTroIsRunningAsync(int timoutInMilliseconds)
        {
            return Task.Run(async () =>
            {
                // erstmal prüfen ob er schon läuft
                var hostRunning = IsHostUpAndRunning();

                // falls nicht, muss er gestartet werden
                if (hostRunning == false)
                {
                    //falls JalneTro (client) installiert ist, kann er über die Protokollspezifizierung gestartet werden
                    if ((IsJalneTroClientInstalled() == false) || (StartHost() == false))
                        return false;

                    // elapsedMs counts only the delays, not the time each ping takes, so the real
                    // wait can exceed the timeout. For example, 2000 ms allows four delays and
                    // five pings.
                    var elapsedMs = 0;
                    while ((hostRunning = IsHostUpAndRunning()) == false && elapsedMs < timoutInMilliseconds)
                    {
                        await Task.Delay(500);
                        elapsedMs += 500;
                    }
                }
                return hostRunning;
            });
        }
    }
}
