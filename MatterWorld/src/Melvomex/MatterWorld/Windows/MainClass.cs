/*
 * Starts the application by first checking for other running MatterWorld processes and ending any
 * that started more than ten seconds earlier. It then builds the GraphicsClass window and runs it,
 * waiting an extra 1.5 seconds first when another instance was found. After Run returns, a set
 * reStart flag stops the buynow timer, disposes its tray icon, launches a fresh MatterWorld.exe
 * from the startup folder and exits.
 */
using System;

namespace Melvomex.MatterWorld.Windows
{
    public class MainClass
    {
        /// <summary>
        /// Read only after Run returns; when true, the constructor relaunches the executable.
        /// </summary>
        public bool reStart;
        /// <summary>
        /// Set by check when more than one MatterWorld process was running.
        /// </summary>
        bool two;
        GraphicsClass graphics = null;
        public MainClass()
        {
            if (check())
            {
                try
                {
                    if (two)
                    {
                        System.Threading.Thread.Sleep(1500);
                        graphics = new GraphicsClass(this);
                    }
                    else
                        graphics = new GraphicsClass(this);
                }
                catch (Microsoft.DirectX.DirectXException)
                {
                    // A DirectX failure while building the window ends startup with nothing shown.
                    return;
                }
                if (graphics != null && graphics.CreateGraphicsSample())
                    graphics.Run();

                if (reStart)
                {
                    reStart = false;
                    try
                    {
                        // Errors while stopping the timer are ignored, so the relaunch below still
                        // goes ahead.
                        if (graphics.buynow.timer1.Enabled)
                        {
                            graphics.buynow.timer1.Stop();
                            graphics.buynow.timer1.Enabled=false;
                        }
                    }
                    catch (System.Exception)
                    {
                    }

                    try
                    {
                        if ((graphics != null) && (graphics.buynow.notifyIcon1 != null))
                            graphics.buynow.notifyIcon1.Dispose();
                        string path = System.Windows.Forms.Application.StartupPath + "\\MatterWorld.exe";
                        System.Diagnostics.Process p = new System.Diagnostics.Process();
                        p.StartInfo.FileName = path;
                        p.Start();
                        System.Windows.Forms.Application.Exit();

                    }
                    catch (System.Exception)
                    {
                    }

                }


            }
        }
        [System.STAThread]
        public static void Main()
        {
            // Every exception from startup is swallowed, so a failure just ends the program.
            try
            {
                new MainClass();
            }
            catch (System.Exception)
            {
            }
        }

        public bool check()
        {
            bool ok = false;
            // Time in whole seconds, taken before the 1.5 second wait, so each process's age is
            // measured from this moment.
            Int64 now = DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
            System.Threading.Thread.Sleep(1500);
            // The list includes the current process, so Length > 1 means another instance exists.
            System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName("MatterWorld");
            if (processes != null)
                if (processes.Length > 1)
                {
                    two = true;
                    ok = true;
                    try
                    {
                        if (processes.Length > 0)
                        {
                            for (int i = 0; i < processes.Length; i++)
                            {
                                Int64 start = processes[i].StartTime.Ticks / TimeSpan.TicksPerSecond;
                                // Example: now 1000 and start 985 give 15 > 10, so that process is
                                // killed; start 995 gives 5 and it keeps running.
                                if (now - start > 10)
                                {
                                    try
                                    {
                                        processes[i].Kill();
                                    }
                                    catch (System.Exception)
                                    {
                                    }
                                }
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
                else
                    ok = true;
            // ok is true whenever the array is non-null, so startup continues in both branches.
            return ok;
        }
    }
}
