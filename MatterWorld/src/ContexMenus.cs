/*
 * Draws a textured pop-up menu and a drag rectangle on a Direct3D device, using screen-space quads
 * that need no transform. `setMenu` renders the item strings into a 256×256 text texture, and
 * `LoadTexture` supplies an optional background texture. `showMenu` and `showDeskMenu` act as one
 * state machine driven by mouse events. A right click opens or moves the menu and writes the menu
 * quad into `meshBuffer`. Any other non-left event updates the highlighted row in `vertexBuffer`,
 * and a left click returns the chosen string and closes the menu. `Render` draws whatever the
 * shared flags `show`, `selected` and `dragshow` currently enable.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;
using Font = System.Drawing.Font;
using Blend = Microsoft.DirectX.Direct3D.Blend;

	public class ContexMenus
	{
		private Device device;
		private Bitmap back;
		private Bitmap fontbitmap;
		/// <summary>
		/// Top-left corner of the menu on screen. It is set only by a right click and clamped so
		/// the menu ends before `maxX` and `maxY`.
		/// </summary>
		public Point location;
		private Size size;
		/// <summary>
		/// Number of menu rows, taken from the last non-null array passed to `setMenu`. The menu is
		/// `size.Height * len` pixels tall.
		/// </summary>
		public int len;
		/// <summary>
		/// Index of the highlighted row, or -1 for none. `Render` draws the highlight band only
		/// when this is at least 0.
		/// </summary>
		private int selected;
		private bool show = false;
		/// <summary>
		/// Set from outside this class. While true, `MouseDrag` rewrites `dragBuffer` and `Render`
		/// draws it before the menu.
		/// </summary>
		internal bool dragshow = false;
		private string[] menus;
		private Material backMater;
		public Texture backImage;
		public Texture fontImage;
		public Color backColor;
		public Color fontColor;
		public Color focuColor;
		/// <summary>
		/// Alpha for the menu quad and for the mask used by `LoadTexture`. `Color.FromArgb` throws
		/// for values outside 0–255, so it must stay in that range wherever it is used unclamped.
		/// </summary>
		public int grassColor = 120;
		private GraphicsClass grc;
		private VertexBuffer vertexBuffer;
		private VertexBuffer meshBuffer;
		private VertexBuffer dragBuffer;
		private bool bSupportsAlphaBlend = false;
		private Font font;

		/// <summary>
		/// Each row is per.Height high; the three buffers hold the highlight band, the menu
		/// quad and the drag fill.
		/// </summary>
		public ContexMenus(Device device, GraphicsClass grc, Size per, Font font)
		{
			this.device = device;
			this.grc = grc;
			this.size = per;
			this.font = font;
			this.selected = -1;
			// Each buffer holds six vertices, which make two triangles and one rectangle.
			// Pool.Default resources do not survive a Direct3D device reset.
			this.vertexBuffer = new VertexBuffer(typeof(CustomVertex.TransformedColored), 6, device, Usage.None, CustomVertex.TransformedColored.Format, Pool.Default);
			this.meshBuffer = new VertexBuffer(typeof(CustomVertex.TransformedColoredTextured), 6, device, Usage.None, CustomVertex.TransformedColoredTextured.Format, Pool.Default);
			this.dragBuffer = new VertexBuffer(typeof(CustomVertex.TransformedColored), 6, device, Usage.None, CustomVertex.TransformedColored.Format, Pool.Default);
			// A white diffuse and ambient material, so lighting does not tint the textures or
			// vertex colours drawn with it.
			this.backMater = new Material();
			this.backMater.Diffuse = Color.White;
			this.backMater.Ambient = Color.White;
		}

		public void setMenuStrings(Size per, Color c, string[] text)
		{
			// A fresh bitmap on every call. Its background stays fully transparent, so the alpha
			// test in `Render` drops everything except the glyph pixels.
			this.fontbitmap = new Bitmap(256, 256, PixelFormat.Format32bppArgb);
			Graphics graphics = Graphics.FromImage(this.fontbitmap);
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
			graphics.TextContrast = 0;
			int count = text.Length;
			// Text starts 20 pixels in from the left edge and 2 pixels below each row's top, in
			// bitmap pixels.
			int x = 20;
			int top = 2;
			SolidBrush brush = new SolidBrush(c);
			// An empty array skips the loop, so the `256 / count` division never runs with a count
			// of zero.
			for (int i = 0; i < count; i++)
			{
				// The bitmap is stretched over len rows of per.Height, so row i is drawn at its
				// share of the 256 pixels: with five rows, row 2 sits at y = 104, on screen 40.
				graphics.DrawString(text[i], this.font, brush, (float)x, (float)(i * 256 / count + top), StringFormat.GenericTypographic);
			}
			brush.Dispose();
			graphics.Dispose();
			// The previous text texture is disposed before being replaced, so repeated `setMenu`
			// calls do not pile up textures.
			if (this.fontImage != null) this.fontImage.Dispose();
			this.fontImage = Texture.FromBitmap(this.device, this.fontbitmap, Usage.None, Pool.Managed);
		}

		internal void LoadTexture(string path)
		{
			// Any failure (missing file, unreadable image, texture creation) is swallowed, and
			// `backImage` keeps its previous value.
			try
			{
				// The test is case-sensitive, so ".JPG" or ".BMP" takes the `TextureLoader` branch
				// below without the alpha mask.
				if (path.EndsWith(".jpg") || path.EndsWith(".jpeg") || path.EndsWith(".bmp"))
				{
					Bitmap bitmap = new Bitmap(path);
					// The image is stretched onto a 256×256 canvas. For example, a 640×480 photo
					// is scaled non-uniformly into the full square.
					this.back = new Bitmap(256, 256, PixelFormat.Format32bppArgb);
					int width = this.back.Width;
					Graphics graphics = Graphics.FromImage(this.back);
					graphics.DrawImage(bitmap, new Rectangle(0, 0, width, width), new Rectangle(0, 0, bitmap.Width, bitmap.Height), GraphicsUnit.Pixel);
					graphics.Dispose();
					bitmap.Dispose();
					// The mask has alpha `grassColor` and all colour bits set. ANDing with it
					// leaves RGB untouched and limits alpha to the bits of `grassColor`. For
					// example, opaque alpha 255 & 120 gives 120.
					int mask = Color.FromArgb(this.grassColor, 255, 255, 255).ToArgb();
					int argb = 0;
					for (int i = 0; i < width; i += 1)
					{
						for (int j = 0; j < width; j += 1)
						{
							argb = this.back.GetPixel(i, j).ToArgb();
							argb &= mask;
							this.back.SetPixel(i, j, Color.FromArgb(argb));
						}
					}
					this.backImage = Texture.FromBitmap(this.device, this.back, Usage.None, Pool.Managed);
				}
				else
				{
					// Other formats load as they are, with any alpha the file carries and no
					// `grassColor` mask.
					this.backImage = TextureLoader.FromFile(this.device, path);
				}
			}
			catch (Exception)
			{
			}
		}

		internal Color ColorValue
		{
			get
			{
				return this.backColor;
			}
			set
			{
				// The alpha of the incoming colour is ignored. Any colour becomes 120/255 opaque,
				// so `showMenu`'s highlight band always blends with what is behind it.
				this.backColor = Color.FromArgb(120, value);
			}
		}

		/// <summary>
		/// A null array leaves the old strings, row count and text texture in place. `len` must be
		/// set before the texture is drawn, because `Render` and the hit tests rely on it matching
		/// `menus`.
		/// </summary>
		internal void setMenu(string[] menus)
		{
			if (menus != null)
			{
				this.len = menus.Length;
				this.setMenuStrings(this.size, this.fontColor, menus);
				this.menus = menus;
			}
		}

		/// <summary>
		/// Returns the picked string only on a left click inside an open menu, and null otherwise.
		/// A right click (re)opens the menu at the cursor. Any other button value, such as `None`
		/// during mouse move, only updates the hover highlight.
		/// </summary>
		internal string showMenu(MouseButtons bu, int x0, int y0, int maxX, int maxY)
		{
			string result = null;
			if (this.device != null)
			{
				// Cursor position relative to the menu's top-left corner, used by both hit tests
				// below.
				int offsetX = x0 - this.location.X;
				int offsetY = y0 - this.location.Y;
				if (this.show)
				{
					if (bu == MouseButtons.Left)
					{
						// The bounds are strict, so a point on the menu's top or left edge (offset
						// 0) counts as outside.
						if (offsetX > 0 && offsetX < this.size.Width && offsetY > 0 && offsetY < this.size.Height * this.len)
						{
							// Integer division picks the row. With rows 20 pixels high, offset 45
							// gives row 2.
							int row = offsetY / this.size.Height;
							result = this.menus[row];
						}
						// Any left click closes the menu, whether or not it hit an item.
						this.show = false;
						this.selected = -1;
					}
					else if (bu == MouseButtons.Right)
					{
						// Clearing the selection forces the next hover to rebuild the highlight
						// band at the new location, even over the same row index.
						this.selected = -1;
						// Clamping to the right edge: with width 100 and `maxX` 800, a click at x
						// 750 gives 850, which is not below 800, so X becomes 700.
						if (this.size.Width + x0 < maxX)
						{
							this.location.X = x0;
						}
						else
						{
							this.location.X = maxX - this.size.Width;
						}
						if (this.size.Height * this.len + y0 < maxY)
						{
							this.location.Y = y0;
						}
						else
						{
							this.location.Y = maxY - this.size.Height * this.len;
						}
						GraphicsStream graphicsStream = this.meshBuffer.Lock(0, 0, LockFlags.None);
						CustomVertex.TransformedColoredTextured[] array = new CustomVertex.TransformedColoredTextured[6];
						// Re-opening an already open menu uses grassColor, as a first open does.
						int color = Color.FromArgb(this.grassColor, 255, 255, 255).ToArgb();
						// Triangles (0,1,2) and (3,4,5) cover the whole menu rectangle. Texture
						// coordinates run from 0 to 1, so the entire 256×256 texture is stretched
						// over all `len` rows.
						array[0].X = (float)(this.location.X + this.size.Width);
						array[0].Y = (float)this.location.Y;
						array[0].Z = 0.5f;
						array[0].Rhw = 1f;
						array[0].Color = color;
						array[0].Tu = 1f;
						array[0].Tv = 0f;
						array[1].X = (float)(this.location.X + this.size.Width);
						array[1].Y = (float)(this.location.Y + this.size.Height * this.len);
						array[1].Z = 0.5f;
						array[1].Rhw = 1f;
						array[1].Color = color;
						array[1].Tu = 1f;
						array[1].Tv = 1f;
						array[2].X = (float)this.location.X;
						array[2].Y = (float)(this.location.Y + this.size.Height * this.len);
						array[2].Z = 0.5f;
						array[2].Rhw = 1f;
						array[2].Color = color;
						array[2].Tu = 0f;
						array[2].Tv = 1f;
						array[3].X = (float)(this.location.X + this.size.Width);
						array[3].Y = (float)this.location.Y;
						array[3].Z = 0.5f;
						array[3].Rhw = 1f;
						array[3].Color = color;
						array[3].Tu = 1f;
						array[3].Tv = 0f;
						array[4].X = (float)this.location.X;
						array[4].Y = (float)(this.location.Y + this.size.Height * this.len);
						array[4].Z = 0.5f;
						array[4].Rhw = 1f;
						array[4].Color = color;
						array[4].Tu = 0f;
						array[4].Tv = 1f;
						array[5].X = (float)this.location.X;
						array[5].Y = (float)this.location.Y;
						array[5].Z = 0.5f;
						array[5].Rhw = 1f;
						array[5].Color = color;
						array[5].Tu = 0f;
						array[5].Tv = 0f;
						graphicsStream.Write(array);
						this.meshBuffer.Unlock();
						this.show = true;
					}
					else
					{
						// Hover: the band is rebuilt only when the row changes, which avoids
						// relocking the buffer on every mouse move within one row.
						if (offsetX > 0 && offsetX < this.size.Width && offsetY > 0 && offsetY < this.size.Height * this.len)
						{
							int row = offsetY / this.size.Height;
							if (row != this.selected)
							{
								// The band spans one row. For row 2 with height 20 it runs from y
								// 40 to 60 below `location.Y`.
								int bottom = this.size.Height * (row + 1);
								int top = this.size.Height * row;
								GraphicsStream graphicsStream = this.vertexBuffer.Lock(0, 0, LockFlags.None);
								CustomVertex.TransformedColored[] array = new CustomVertex.TransformedColored[6];
								// `showMenu` draws the highlight in `backColor`, whereas
								// `showDeskMenu` uses `focuColor`.
								int color = this.backColor.ToArgb();
								array[0].X = (float)(this.location.X + this.size.Width);
								array[0].Y = (float)(this.location.Y + top);
								array[0].Z = 0.5f;
								array[0].Rhw = 1f;
								array[0].Color = color;
								array[1].X = (float)(this.location.X + this.size.Width);
								array[1].Y = (float)(this.location.Y + bottom);
								array[1].Z = 0.5f;
								array[1].Rhw = 1f;
								array[1].Color = color;
								array[2].X = (float)this.location.X;
								array[2].Y = (float)(this.location.Y + bottom);
								array[2].Z = 0.5f;
								array[2].Rhw = 1f;
								array[2].Color = color;
								array[3].X = (float)(this.location.X + this.size.Width);
								array[3].Y = (float)(this.location.Y + top);
								array[3].Z = 0.5f;
								array[3].Rhw = 1f;
								array[3].Color = color;
								array[4].X = (float)this.location.X;
								array[4].Y = (float)(this.location.Y + bottom);
								array[4].Z = 0.5f;
								array[4].Rhw = 1f;
								array[4].Color = color;
								array[5].X = (float)this.location.X;
								array[5].Y = (float)(this.location.Y + top);
								array[5].Z = 0.5f;
								array[5].Rhw = 1f;
								array[5].Color = color;
								graphicsStream.Write(array);
								this.vertexBuffer.Unlock();
								this.selected = row;
							}
						}
						else
						{
							// Leaving the menu area removes the highlight but keeps the menu open.
							this.selected = -1;
						}
					}
				}
				else
				{
					this.selected = -1;
					// While the menu is closed, only a right click matters. Other buttons just
					// keep `selected` at -1.
					if (bu == MouseButtons.Right)
					{
						if (this.size.Width + x0 < maxX)
						{
							this.location.X = x0;
						}
						else
						{
							this.location.X = maxX - this.size.Width;
						}
						if (this.size.Height * this.len + y0 < maxY)
						{
							this.location.Y = y0;
						}
						else
						{
							this.location.Y = maxY - this.size.Height * this.len;
						}
						GraphicsStream graphicsStream = this.meshBuffer.Lock(0, 0, LockFlags.None);
						CustomVertex.TransformedColoredTextured[] array = new CustomVertex.TransformedColoredTextured[6];
						// This opening alpha matches the re-open path above, so `grassColor` sets
						// the quad's vertex alpha.
						int color = Color.FromArgb(this.grassColor, 255, 255, 255).ToArgb();
						array[0].X = (float)(this.location.X + this.size.Width);
						array[0].Y = (float)this.location.Y;
						array[0].Z = 0.5f;
						array[0].Rhw = 1f;
						array[0].Color = color;
						array[0].Tu = 1f;
						array[0].Tv = 0f;
						array[1].X = (float)(this.location.X + this.size.Width);
						array[1].Y = (float)(this.location.Y + this.size.Height * this.len);
						array[1].Z = 0.5f;
						array[1].Rhw = 1f;
						array[1].Color = color;
						array[1].Tu = 1f;
						array[1].Tv = 1f;
						array[2].X = (float)this.location.X;
						array[2].Y = (float)(this.location.Y + this.size.Height * this.len);
						array[2].Z = 0.5f;
						array[2].Rhw = 1f;
						array[2].Color = color;
						array[2].Tu = 0f;
						array[2].Tv = 1f;
						array[3].X = (float)(this.location.X + this.size.Width);
						array[3].Y = (float)this.location.Y;
						array[3].Z = 0.5f;
						array[3].Rhw = 1f;
						array[3].Color = color;
						array[3].Tu = 1f;
						array[3].Tv = 0f;
						array[4].X = (float)this.location.X;
						array[4].Y = (float)(this.location.Y + this.size.Height * this.len);
						array[4].Z = 0.5f;
						array[4].Rhw = 1f;
						array[4].Color = color;
						array[4].Tu = 0f;
						array[4].Tv = 1f;
						array[5].X = (float)this.location.X;
						array[5].Y = (float)this.location.Y;
						array[5].Z = 0.5f;
						array[5].Rhw = 1f;
						array[5].Color = color;
						array[5].Tu = 0f;
						array[5].Tv = 0f;
						graphicsStream.Write(array);
						this.meshBuffer.Unlock();
						this.show = true;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the currently highlighted string and closes the menu. It returns null when
		/// nothing is highlighted, and also when the menu is closed or there is no device.
		/// </summary>
		internal string getMenuFocus()
		{
			string result = null;
			if (this.device != null && this.show)
			{
				try
				{
					// If `menus` is null, this access throws and the catch swallows it. The throw
					// comes first, so `show` stays true.
					if (this.selected > -1 && this.selected < this.menus.Length)
					{
						result = this.menus[this.selected];
					}
					// Closing the menu here does not reset `selected`. The next
					// `showMenu`/`showDeskMenu` call clears it anyway.
					this.show = false;
				}
				catch (Exception)
				{
				}
			}
			return result;
		}

		/// <summary>
		/// Follows the same open, move, hover and pick flow as `showMenu`. It differs only in the
		/// opening alpha, which treats `grassColor` as a percentage, and in the highlight colour,
		/// `focuColor`.
		/// </summary>
		internal string showDeskMenu(MouseButtons bu, int x0, int y0, int maxX, int maxY, bool down)
		{
			string result = null;
			if (this.device != null)
			{
				int offsetX = x0 - this.location.X;
				int offsetY = y0 - this.location.Y;
				if (this.show)
				{
					if (bu == MouseButtons.Left)
					{
						if (offsetX > 0 && offsetX < this.size.Width && offsetY > 0 && offsetY < this.size.Height * this.len)
						{
							int row = offsetY / this.size.Height;
							result = this.menus[row];
						}
						this.show = false;
						this.selected = -1;
					}
					else if (bu == MouseButtons.Right)
					{
						this.selected = -1;
						if (this.size.Width + x0 < maxX)
						{
							this.location.X = x0;
						}
						else
						{
							this.location.X = maxX - this.size.Width;
						}
						if (this.size.Height * this.len + y0 < maxY)
						{
							this.location.Y = y0;
						}
						else
						{
							this.location.Y = maxY - this.size.Height * this.len;
						}
						GraphicsStream graphicsStream = this.meshBuffer.Lock(0, 0, LockFlags.None);
						CustomVertex.TransformedColoredTextured[] array = new CustomVertex.TransformedColoredTextured[6];
						// Here grassColor is read as a percentage: 40 gives 40*255/100 = 102.
						// Values above 100, such as the default 120, count as 100.
						int color = Color.FromArgb(Math.Min(this.grassColor, 100) * 255 / 100, 255, 255, 255).ToArgb();
						array[0].X = (float)(this.location.X + this.size.Width);
						array[0].Y = (float)this.location.Y;
						array[0].Z = 0.5f;
						array[0].Rhw = 1f;
						array[0].Color = color;
						array[0].Tu = 1f;
						array[0].Tv = 0f;
						array[1].X = (float)(this.location.X + this.size.Width);
						array[1].Y = (float)(this.location.Y + this.size.Height * this.len);
						array[1].Z = 0.5f;
						array[1].Rhw = 1f;
						array[1].Color = color;
						array[1].Tu = 1f;
						array[1].Tv = 1f;
						array[2].X = (float)this.location.X;
						array[2].Y = (float)(this.location.Y + this.size.Height * this.len);
						array[2].Z = 0.5f;
						array[2].Rhw = 1f;
						array[2].Color = color;
						array[2].Tu = 0f;
						array[2].Tv = 1f;
						array[3].X = (float)(this.location.X + this.size.Width);
						array[3].Y = (float)this.location.Y;
						array[3].Z = 0.5f;
						array[3].Rhw = 1f;
						array[3].Color = color;
						array[3].Tu = 1f;
						array[3].Tv = 0f;
						array[4].X = (float)this.location.X;
						array[4].Y = (float)(this.location.Y + this.size.Height * this.len);
						array[4].Z = 0.5f;
						array[4].Rhw = 1f;
						array[4].Color = color;
						array[4].Tu = 0f;
						array[4].Tv = 1f;
						array[5].X = (float)this.location.X;
						array[5].Y = (float)this.location.Y;
						array[5].Z = 0.5f;
						array[5].Rhw = 1f;
						array[5].Color = color;
						array[5].Tu = 0f;
						array[5].Tv = 0f;
						graphicsStream.Write(array);
						this.meshBuffer.Unlock();
						this.show = true;
					}
					else
					{
						if (offsetX > 0 && offsetX < this.size.Width && offsetY > 0 && offsetY < this.size.Height * this.len)
						{
							int row = offsetY / this.size.Height;
							if (row != this.selected)
							{
								int bottom = this.size.Height * (row + 1);
								int top = this.size.Height * row;
								GraphicsStream graphicsStream = this.vertexBuffer.Lock(0, 0, LockFlags.None);
								CustomVertex.TransformedColored[] array = new CustomVertex.TransformedColored[6];
								// The highlight uses `focuColor`'s own alpha as given, unlike
								// `ColorValue`, which forces 120.
								int color = this.focuColor.ToArgb();
								array[0].X = (float)(this.location.X + this.size.Width);
								array[0].Y = (float)(this.location.Y + top);
								array[0].Z = 0.5f;
								array[0].Rhw = 1f;
								array[0].Color = color;
								array[1].X = (float)(this.location.X + this.size.Width);
								array[1].Y = (float)(this.location.Y + bottom);
								array[1].Z = 0.5f;
								array[1].Rhw = 1f;
								array[1].Color = color;
								array[2].X = (float)this.location.X;
								array[2].Y = (float)(this.location.Y + bottom);
								array[2].Z = 0.5f;
								array[2].Rhw = 1f;
								array[2].Color = color;
								array[3].X = (float)(this.location.X + this.size.Width);
								array[3].Y = (float)(this.location.Y + top);
								array[3].Z = 0.5f;
								array[3].Rhw = 1f;
								array[3].Color = color;
								array[4].X = (float)this.location.X;
								array[4].Y = (float)(this.location.Y + bottom);
								array[4].Z = 0.5f;
								array[4].Rhw = 1f;
								array[4].Color = color;
								array[5].X = (float)this.location.X;
								array[5].Y = (float)(this.location.Y + top);
								array[5].Z = 0.5f;
								array[5].Rhw = 1f;
								array[5].Color = color;
								graphicsStream.Write(array);
								this.vertexBuffer.Unlock();
								this.selected = row;
							}
						}
						else
						{
							this.selected = -1;
						}
					}
				}
				else
				{
					this.selected = -1;
					if (bu == MouseButtons.Right)
					{
						if (this.size.Width + x0 < maxX)
						{
							this.location.X = x0;
						}
						else
						{
							this.location.X = maxX - this.size.Width;
						}
						if (this.size.Height * this.len + y0 < maxY)
						{
							this.location.Y = y0;
						}
						else
						{
							this.location.Y = maxY - this.size.Height * this.len;
						}
						GraphicsStream graphicsStream = this.meshBuffer.Lock(0, 0, LockFlags.None);
						CustomVertex.TransformedColoredTextured[] array = new CustomVertex.TransformedColoredTextured[6];
						// Same percentage rule as the re-open path above. The default 120 is
						// capped at 100 and gives full alpha 255.
						int color = Color.FromArgb(Math.Min(this.grassColor, 100) * 255 / 100, 255, 255, 255).ToArgb();
						array[0].X = (float)(this.location.X + this.size.Width);
						array[0].Y = (float)this.location.Y;
						array[0].Z = 0.5f;
						array[0].Rhw = 1f;
						array[0].Color = color;
						array[0].Tu = 1f;
						array[0].Tv = 0f;
						array[1].X = (float)(this.location.X + this.size.Width);
						array[1].Y = (float)(this.location.Y + this.size.Height * this.len);
						array[1].Z = 0.5f;
						array[1].Rhw = 1f;
						array[1].Color = color;
						array[1].Tu = 1f;
						array[1].Tv = 1f;
						array[2].X = (float)this.location.X;
						array[2].Y = (float)(this.location.Y + this.size.Height * this.len);
						array[2].Z = 0.5f;
						array[2].Rhw = 1f;
						array[2].Color = color;
						array[2].Tu = 0f;
						array[2].Tv = 1f;
						array[3].X = (float)(this.location.X + this.size.Width);
						array[3].Y = (float)this.location.Y;
						array[3].Z = 0.5f;
						array[3].Rhw = 1f;
						array[3].Color = color;
						array[3].Tu = 1f;
						array[3].Tv = 0f;
						array[4].X = (float)this.location.X;
						array[4].Y = (float)(this.location.Y + this.size.Height * this.len);
						array[4].Z = 0.5f;
						array[4].Rhw = 1f;
						array[4].Color = color;
						array[4].Tu = 0f;
						array[4].Tv = 1f;
						array[5].X = (float)this.location.X;
						array[5].Y = (float)this.location.Y;
						array[5].Z = 0.5f;
						array[5].Rhw = 1f;
						array[5].Color = color;
						array[5].Tu = 0f;
						array[5].Tv = 0f;
						graphicsStream.Write(array);
						this.meshBuffer.Unlock();
						this.show = true;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Writes an axis-aligned rectangle with corners (x1,y1) and (x2,y2), using the same
		/// two-triangle layout as the menu quads. Nothing is written unless `dragshow` is already
		/// true, so the caller must set it before dragging.
		/// </summary>
		internal void MouseDrag(int x1, int y1, int x2, int y2)
		{
			if (this.dragshow)
			{
				GraphicsStream graphicsStream = this.dragBuffer.Lock(0, 0, LockFlags.None);
				CustomVertex.TransformedColored[] array = new CustomVertex.TransformedColored[6];
				// The fill is `focuColor` at alpha 50 of 255, so the scene shows through the drag
				// area.
				int color = Color.FromArgb(50, this.focuColor).ToArgb();
				array[0].X = (float)x2;
				array[0].Y = (float)y1;
				array[0].Z = 0.5f;
				array[0].Rhw = 1f;
				array[0].Color = color;
				array[1].X = (float)x2;
				array[1].Y = (float)y2;
				array[1].Z = 0.5f;
				array[1].Rhw = 1f;
				array[1].Color = color;
				array[2].X = (float)x1;
				array[2].Y = (float)y2;
				array[2].Z = 0.5f;
				array[2].Rhw = 1f;
				array[2].Color = color;
				array[3].X = (float)x2;
				array[3].Y = (float)y1;
				array[3].Z = 0.5f;
				array[3].Rhw = 1f;
				array[3].Color = color;
				array[4].X = (float)x1;
				array[4].Y = (float)y2;
				array[4].Z = 0.5f;
				array[4].Rhw = 1f;
				array[4].Color = color;
				array[5].X = (float)x1;
				array[5].Y = (float)y1;
				array[5].Z = 0.5f;
				array[5].Rhw = 1f;
				array[5].Color = color;
				graphicsStream.Write(array);
				this.dragBuffer.Unlock();
			}
		}

		/// <summary>
		/// Drawing order matters: drag fill, then menu background, then highlight band, then text.
		/// With alpha blending, each layer blends over the ones drawn before it, so the text sits
		/// on top of the highlight.
		/// </summary>
		internal void Render()
		{
			if (this.device != null)
			{
				// The caller's vertex format is saved here and restored only at the end of the
				// menu branch. The blend and alpha-test states set here remain set after this
				// method returns.
				VertexFormats vertexFormat = this.device.VertexFormat;
				this.device.RenderState.AlphaBlendEnable = true;
				// Standard alpha blending: the result is source × alpha + destination × (1 −
				// alpha).
				this.device.RenderState.SourceBlend = Blend.SourceAlpha;
				this.device.RenderState.DestinationBlend = Blend.InvSourceAlpha;
				if (this.dragshow)
				{
					this.device.Material = this.backMater;
					this.device.SetTexture(0, null);
					this.device.SetStreamSource(0, this.dragBuffer, 0);
					this.device.VertexFormat = (VertexFormats.Transformed | VertexFormats.Diffuse);
					this.device.DrawPrimitives(PrimitiveType.TriangleList, 0, 2);
				}
				// `menus` is checked because a right click can open the menu before any `setMenu`
				// call.
				if (this.show && this.menus != null)
				{
					this.device.RenderState.AlphaTestEnable = true;
					// Texels with alpha below 8 are discarded, which drops the transparent
					// background of the text bitmap and near-transparent background pixels.
					this.device.RenderState.ReferenceAlpha = 8;
					this.device.RenderState.AlphaFunction = Compare.GreaterEqual;
					// When no background was loaded, whatever texture is still bound in stage 0
					// (null after a drag fill) is used for the quad.
					if (this.backImage != null)
					{
						this.device.SetTexture(0, this.backImage);
						this.device.Material = this.backMater;
					}
					if (this.meshBuffer != null)
					{
						this.device.SetStreamSource(0, this.meshBuffer, 0);
						this.device.VertexFormat = (VertexFormats.Transformed | VertexFormats.Diffuse | VertexFormats.Texture1);
						this.device.DrawPrimitives(PrimitiveType.TriangleList, 0, 2);
					}
					// The highlight is drawn untextured, so only its vertex colour and alpha show.
					if (this.selected > -1)
					{
						this.device.SetTexture(0, null);
						this.device.SetStreamSource(0, this.vertexBuffer, 0);
						this.device.VertexFormat = (VertexFormats.Transformed | VertexFormats.Diffuse);
						this.device.DrawPrimitives(PrimitiveType.TriangleList, 0, 2);
					}
					// Text is drawn only when a `GraphicsClass` was supplied, even if a text
					// texture exists.
					if (this.grc != null)
					{
						if (this.fontImage != null)
						{
							this.device.SetTexture(0, this.fontImage);
							this.device.Material = this.backMater;
						}
						if (this.meshBuffer != null)
						{
							// The text reuses the same quad as the background, so row i of the
							// text bitmap lands exactly on on-screen row i.
							this.device.SetStreamSource(0, this.meshBuffer, 0);
							this.device.VertexFormat = (VertexFormats.Transformed | VertexFormats.Diffuse | VertexFormats.Texture1);
							this.device.DrawPrimitives(PrimitiveType.TriangleList, 0, 2);
						}
					}
					this.device.VertexFormat = vertexFormat;
				}
			}
		}
	}
