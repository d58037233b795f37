/*
 * Hosts the AxLinkers control, through which Desktop creates and reads shortcut files, off the
 * taskbar.
 */
using System.Drawing;
using System.Windows.Forms;
/// <summary>
/// 隐藏的容器窗体，承载快捷方式控件
/// </summary>
public class Cont : Form
{
	internal AxLinkersLib.AxLinkers axLinkers1;

	public Cont()
	{
		InitializeComponent();
	}
	private void InitializeComponent()
	{
		this.axLinkers1 = new AxLinkersLib.AxLinkers();
		((System.ComponentModel.ISupportInitialize)(this.axLinkers1)).BeginInit();
		this.SuspendLayout();
		this.axLinkers1.Enabled = true;
		this.axLinkers1.Location = new Point(8, 8);
		this.axLinkers1.Name = "axLinkers1";
		this.axLinkers1.Size = new Size(100, 50);
		this.ClientSize = new Size(120, 70);
		this.Controls.Add(this.axLinkers1);
		this.Name = "Cont";
		this.ShowInTaskbar = false;
		this.Text = "Cont";
		((System.ComponentModel.ISupportInitialize)(this.axLinkers1)).EndInit();
		this.ResumeLayout(false);
	}
}
