/*
 * Builds a properties dialog in code, with seven read-only labelled text boxes, three attribute
 * check boxes and OK and Cancel buttons, and keeps the path of the item it describes. The
 * constructor leaves every box empty and unchecked; because they are internal, they are filled and
 * read from outside the class. OK hands the form and path to the Desktop's PorperResult and does
 * not close the form itself, while Cancel only closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
/// <summary>
/// 属性：名称、类型、位置、大小、时间和只读/隐藏/普通属性
/// </summary>
public class FileProper : Form
{
	private Desktop desk;
	private string path;
	internal TextBox textBox1, textBox2, textBox3, textBox4, textBox5, textBox6, textBox7;
	internal CheckBox checkBox1, checkBox2, checkBox3;
	internal Button button1, button2;

	public FileProper(Desktop desk, string path)
	{
		this.desk = desk;
		this.path = path;
		textBox1 = Row(0, "名称：");
		textBox2 = Row(1, "类型：");
		textBox3 = Row(2, "位置：");
		textBox4 = Row(3, "大小：");
		textBox5 = Row(4, "创建时间：");
		textBox6 = Row(5, "修改时间：");
		textBox7 = Row(6, "访问时间：");
		checkBox1 = Check(0, "只读");
		checkBox2 = Check(1, "隐藏");
		checkBox3 = Check(2, "普通");
		button1 = new Button();
		button1.Text = "确定";
		button1.SetBounds(164, 252, 80, 24);
		button1.Click += new EventHandler(this.button1_Click);
		button2 = new Button();
		button2.Text = "取消";
		button2.SetBounds(252, 252, 80, 24);
		button2.Click += new EventHandler(this.button2_Click);
		this.Controls.Add(button1);
		this.Controls.Add(button2);
		this.ClientSize = new Size(344, 288);
		this.Text = "属性";
	}
	/// <summary>
	/// Rows are 28 pixels apart, with each label 2 pixels below its box. Row 0 puts the box at y 12
	/// and row 6 at y 180, which leaves y 212 free for the check boxes.
	/// </summary>
	private TextBox Row(int row, string name)
	{
		Label label = new Label();
		label.Text = name;
		label.SetBounds(12, 14 + row * 28, 80, 20);
		TextBox box = new TextBox();
		box.ReadOnly = true;
		box.SetBounds(92, 12 + row * 28, 240, 20);
		this.Controls.Add(label);
		this.Controls.Add(box);
		return box;
	}
	private CheckBox Check(int col, string name)
	{
		CheckBox box = new CheckBox();
		box.Text = name;
		box.SetBounds(92 + col * 80, 212, 76, 24);
		this.Controls.Add(box);
		return box;
	}
	private void button1_Click(object sender, EventArgs e)
	{
		desk.PorperResult(this, path);
	}
	private void button2_Click(object sender, EventArgs e)
	{
		this.Close();
	}
}
