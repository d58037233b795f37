/*
 * Ends every running process named "MatterWorld", then, depending on the command word from the
 * first argument, may launch book\shutDown.exe before quitting. The constructor creates the handle
 * and starts a worker thread running runs. That thread waits, hides the minimized form through
 * Invoke, kills the processes and calls stops. stops chooses the helper's arguments from word and
 * finally marshals Application.Exit to the UI thread. Every step swallows its exceptions, so
 * failures are silent.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.Security.Cryptography;
namespace ExitDesktopWorld
{
	/// <summary>
	/// Form1 的摘要说明。
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;
		private System.Threading.Thread worker;
		private string mima;
		/// <summary>
		/// Command word taken from the first argument; it is read later on the worker thread by
		/// stops.
		/// </summary>
		private string word;
		public Form1(string word)
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();

			this.word=word;
			starts();
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(336, 166);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Name = "Form1";
			this.ShowInTaskbar = false;
			this.Text = "Exitdesktopworld";
			this.WindowState = FormWindowState.Minimized;
		}
		#endregion

		/// <summary>
		/// 应用程序的主入口点。
		/// </summary>
		[STAThread]
		static void Main(string[] arg) 
		{
          // With no argument, Main returns at once and no form or worker thread is created.
          if( arg!=null && arg.Length>0)
		  Application.Run(new Form1(arg[0]));
		}
		public void runs()
		{
			try
			{
				Thread.Sleep(200);
				
			}
			catch(Exception)
			{
			}
			
			// Hide must run on the UI thread, and Invoke blocks the worker until the message loop
			// has processed it.
			this.Invoke(new MethodInvoker(this.Hide));
			try
			{
				Thread.Sleep(200);
			}
			catch(Exception)
			{
			}
			
			
			Process[] processes=Process.GetProcessesByName("MatterWorld");

           try
		   {
		      if(processes.Length>0)
			  {
			    // Each kill has its own try, so one process that cannot be ended does not stop the
			    // rest.
			    for(int i=0;i<processes.Length;i++)
				{
				  try
				  {
				   processes[i].Kill();
				  }
				   catch(Exception)
				  {
				  }
				}
			  }
           }
			
			catch(Exception)
			{
			}
			stops();
         }
             public void starts()
		{
			// The work runs off the UI thread so the constructor returns and Application.Run can
			// begin; it reaches the form through Invoke, which needs the form's handle.
			CreateHandle();
			worker = new System.Threading.Thread(new System.Threading.ThreadStart(runs));
			worker.Start();
		}
		public void stops()
		{
			
			// "退出" goes straight to exit, while any other word first waits 500 ms. A word matching
			// none of the three branches launches nothing.
			if(word!="退出")
			{
				try
				{
					Thread.Sleep(500);
				}
				catch(Exception)
				{
				}
				if(word=="关机")
				{
					Process p=new Process();
					try
					{
						p.StartInfo.FileName=Application.StartupPath+"\\book\\shutDown.exe";
					     p.StartInfo.Arguments="power";
						 p.Start();
					}
					catch(Exception)
					{
					}
						
				}
                 else if(word=="注销")
				{
					Process p=new Process();
					try
					{
						// Unlike the other two branches, no Arguments are set, so the helper
						// starts with an empty command line.
						p.StartInfo.FileName=Application.StartupPath+"\\book\\shutDown.exe";
						
						p.Start();
					}
					catch(Exception)
					{
					}
						
				}
				else if(word=="重启电脑")
				{
					Process p=new Process();
					try
					{
						p.StartInfo.FileName=Application.StartupPath+"\\book\\shutDown.exe";
						p.StartInfo.Arguments="restart";
						p.Start();
					}
					catch(Exception)
					{
					}
						
				}
				
			}

      
			try
			{
				// The catch absorbs the failure if the form can no longer accept Invoke.
				this.Invoke(new MethodInvoker(Application.Exit));
			}
			catch(Exception)
			{
			}
		}
	}
}
