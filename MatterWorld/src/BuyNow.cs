/*
 * A purchase reminder window that lives on after being closed: a tray icon's double click and a
 * repeating timer both call reShow, while the close button and a user close only hide it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
/// <summary>
/// 购买窗口：托盘图标（双击显示本窗口），定时再次提醒购买
/// </summary>
public class BuyNow : Form
{
	internal NotifyIcon notifyIcon1;
	internal Timer timer1;
	private Label label1;
	private Button button1;

	public BuyNow()
	{
		this.label1 = new Label();
		this.label1.Text = "本软件尚未购买。购买后不再提醒。";
		this.label1.SetBounds(12, 12, 300, 40);
		this.button1 = new Button();
		this.button1.Text = "关闭";
		this.button1.SetBounds(230, 60, 80, 24);
		this.button1.Click += new EventHandler(this.button1_Click);
		this.Controls.Add(this.label1);
		this.Controls.Add(this.button1);
		this.ClientSize = new Size(324, 96);
		this.Text = "购买";
		this.notifyIcon1 = new NotifyIcon();
		this.notifyIcon1.Icon = SystemIcons.Application;
		this.notifyIcon1.Text = this.Text;
		this.notifyIcon1.Visible = true;
		this.notifyIcon1.DoubleClick += new EventHandler(this.reShow);
		this.timer1 = new Timer();
		// The interval is in milliseconds, so the form is shown and raised every ten minutes, even
		// when it is already visible.
		this.timer1.Interval = 600000;
		this.timer1.Tick += new EventHandler(this.reShow);
		this.timer1.Enabled = true;
	}
	private void reShow(object sender, EventArgs e)
	{
		this.Show();
		this.BringToFront();
	}
	private void button1_Click(object sender, EventArgs e)
	{
		this.Hide();
	}
	protected override void OnFormClosing(FormClosingEventArgs e)
	{
		// Closes not started by the user, such as application exit, go through. A user close is
		// cancelled and the form only hides.
		if (e.CloseReason != CloseReason.UserClosing)
			return;
		e.Cancel = true;
		this.Hide();
	}
}
