using System;

namespace Melvomex.MatterWorld.Windows
{
    public class MainClass
    {
        public bool reStart;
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
                    return;
                }
                if (graphics != null && graphics.CreateGraphicsSample())
                    graphics.Run();

                if (reStart)
                {
                    reStart = false;
                    try
                    {
                        if (graphics.buynow.timer1.Enabled)
                        {
                            graphics.buynow.timer1.Stop();
                            graphics.buynow.timer1.Enabled=false;
                        }
                    }
                    catch (System.Exception p)
                    {
                        string t = p.Message;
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
                    catch (System.Exception p)
                    {
                        string t = p.Message;
                    }

                }


            }
        }
        [System.STAThread]
        public static void Main()
        {
            try
            {
                MainClass app = new MainClass();
            }
            catch (System.Exception er)
            {
                string t = er.Message;
                t = "";
            }
        }

        public bool check()
        {
            bool ok = false;
            System.DateTime f = DateTime.Now;
            Int64 now = f.Ticks / 10000000;
            System.Threading.Thread.Sleep(1500);
            System.Diagnostics.Process[] p1 = System.Diagnostics.Process.GetProcessesByName("MatterWorld");
            if (p1 != null)
                if (p1.Length > 1)
                {
                    two = true;
                    ok = true;
                    try
                    {
                        if (p1.Length > 0)
                        {
                            for (int i = 0; i < p1.Length; i++)
                            {
                                System.DateTime d2 = p1[i].StartTime;
                                Int64 start = d2.Ticks / 10000000;
                                if (now - start > 10)
                                {
                                    try
                                    {
                                        p1[i].Kill();
                                    }
                                    catch (System.Exception e)
                                    {
                                        string erRoot = e.Message;
                                    }
                                }
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        string erRoot = e.Message;
                    }
                }
                else
                    ok = true;
            return ok;
        }
    }
}
