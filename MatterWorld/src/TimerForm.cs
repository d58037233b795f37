/*
 * Counts down a chosen number of minutes and then passes the chosen action's text to desk.exiting,
 * once. Start hides the form, and a close by the user also only hides it, so the same form and
 * timer stay alive.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
/// <summary>
/// 定时器：到时间后退出、注销、重启电脑或关机
/// </summary>
public class TimerForm : Form
{
	private Desktop desk;
	internal ComboBox comboBox1;
	internal NumericUpDown numericUpDown1;
	internal Button button1;
	internal Timer timer1;

	public TimerForm(Desktop desk)
	{
		this.desk = desk;
		this.comboBox1 = new ComboBox();
		this.comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
		this.comboBox1.Items.AddRange(new object[] { "退出", "注销", "重启电脑", "关机" });
		this.comboBox1.SelectedIndex = 0;
		this.comboBox1.SetBounds(12, 12, 100, 24);
		this.numericUpDown1 = new NumericUpDown();
		this.numericUpDown1.Minimum = 1;
		this.numericUpDown1.Maximum = 1440;
		this.numericUpDown1.Value = 30;
		this.numericUpDown1.SetBounds(120, 12, 60, 24);
		Label label1 = new Label();
		label1.Text = "分钟后";
		label1.SetBounds(184, 16, 60, 20);
		this.button1 = new Button();
		this.button1.Text = "开始";
		this.button1.SetBounds(164, 48, 80, 24);
		this.button1.Click += new EventHandler(this.button1_Click);
		this.timer1 = new Timer();
		this.timer1.Tick += new EventHandler(this.timer1_Tick);
		this.Controls.AddRange(new Control[] { this.comboBox1, this.numericUpDown1, label1, this.button1 });
		this.ClientSize = new Size(256, 84);
		this.Text = "定时器";
	}
	private void button1_Click(object sender, EventArgs e)
	{
		// Minutes are converted to milliseconds: 30 gives 1,800,000, and the maximum of 1440 gives
		// 86,400,000, which fits in an int.
		this.timer1.Interval = (int)this.numericUpDown1.Value * 60000;
		this.timer1.Start();
		this.Hide();
	}
	private void timer1_Tick(object sender, EventArgs e)
	{
		// The timer is stopped first so the action runs only once. The item texts match the
		// desktop menu entries that Command sends to desk.exiting.
		this.timer1.Stop();
		desk.exiting((string)this.comboBox1.SelectedItem);
	}
	protected override void OnFormClosing(FormClosingEventArgs e)
	{
		if (e.CloseReason != CloseReason.UserClosing)
			return;
		//关闭只是隐藏，再次打开时还是这个窗口；计时取消
		e.Cancel = true;
		this.timer1.Stop();
		this.Hide();
	}
}
