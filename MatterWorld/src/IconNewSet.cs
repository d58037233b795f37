/*
 * Lets the user replace an icon's picture, using a stretched 128-pixel preview, a browse button
 * and OK and Cancel buttons. The constructor shows no picture; LoadBitmap fills the preview from
 * iconPathName, and browsing replaces it. OK writes the preview as JPEG over iconPathName and then
 * has the icon reload its texture through loadTexture.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
/// <summary>
/// 更改图标：选一张图片作为图标的图片
/// </summary>
public class IconNewSet : Form
{
	private Desktop desk;
	private Icon3d icon;
	private string iconPathName;
	private string linkName;
	internal PictureBox pictureBox1;
	internal Button button1, button2;

	public IconNewSet(Desktop desk, Icon3d icon, string iconPathName, string linkName)
	{
		this.desk = desk;
		this.icon = icon;
		this.iconPathName = iconPathName;
		this.linkName = linkName;
		this.pictureBox1 = new PictureBox();
		this.pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
		this.pictureBox1.BorderStyle = BorderStyle.FixedSingle;
		this.pictureBox1.SetBounds(12, 12, 128, 128);
		Button browse = new Button();
		browse.Text = "浏览...";
		browse.SetBounds(152, 12, 80, 24);
		browse.Click += new EventHandler(this.browse_Click);
		this.button1 = new Button();
		this.button1.Text = "确定";
		this.button1.SetBounds(152, 84, 80, 24);
		this.button1.Click += new EventHandler(this.button1_Click);
		this.button2 = new Button();
		this.button2.Text = "取消";
		this.button2.SetBounds(152, 116, 80, 24);
		this.button2.Click += new EventHandler(this.button2_Click);
		this.Controls.AddRange(new Control[] { this.pictureBox1, browse, this.button1, this.button2 });
		this.ClientSize = new Size(244, 152);
		this.Text = "更改图标 " + icon.IconName;
	}
	/// <summary>
	/// 显示图标当前的图片
	/// </summary>
	public void LoadBitmap()
	{
		this.pictureBox1.Image = ReadImage(iconPathName);
	}
	private static Image ReadImage(string path)
	{
		try
		{
			// The image is copied into a new Bitmap so the stream can close, because a GDI+ image
			// read from a stream needs that stream kept open. The copy also leaves iconPathName
			// free for OK to overwrite. Any read error returns null, which leaves the preview
			// empty.
			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
				return new Bitmap(Image.FromStream(fs));
		}
		catch (Exception)
		{
			return null;
		}
	}
	private void browse_Click(object sender, EventArgs e)
	{
		OpenFileDialog open = new OpenFileDialog();
		open.Filter = "图片|*.jpg;*.jpeg;*.bmp;*.png;*.gif|所有文件|*.*";
		if (open.ShowDialog(this) == DialogResult.OK)
			this.pictureBox1.Image = ReadImage(open.FileName);
	}
	/// <summary>
	/// 把选中的图片存为图标的jpg，并重新加载图标
	/// </summary>
	private void button1_Click(object sender, EventArgs e)
	{
		// When there is no image, after a failed read or without a LoadBitmap call, OK only closes
		// the form. If the user never browsed, the current picture is re-encoded as JPEG and
		// written back.
		if (this.pictureBox1.Image != null)
		{
			using (FileStream fs = new FileStream(iconPathName, FileMode.Create, FileAccess.Write))
				this.pictureBox1.Image.Save(fs, ImageFormat.Jpeg);
			icon.loadTexture(linkName, desk.userIconPath);
		}
		this.Close();
	}
	private void button2_Click(object sender, EventArgs e)
	{
		this.Close();
	}
}
