/*
 * Runs a 3D desktop of icons. set3dIcons or ReCreate mirror the shared and current-user desktops
 * into a per-user links folder as shortcut files. They cache a 32-pixel JPEG of each target's icon
 * in an icons folder, lay out grid slots in ScreenPoint and make one Icon3d per .lnk in iconList.
 * Each frame, FrameMove hands every icon the page translation, and draw renders them with the
 * selection rectangle or the click effect. Messages turns mouse input into picking, dragging,
 * panning, zooming and launching. Clipboard, delete and new-folder actions keep links, images and
 * iconList in step, and sets.data keeps settings between runs.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
public class Desktop
{
	#region
	/// <summary>
	/// Returns an icon handle from the file at path, using index d. Every caller here wraps the
	/// result with Icon.FromHandle and passes the DesktopWorld window handle as hand.
	/// </summary>
	[System.Runtime.InteropServices.DllImport("shell32.dll")]			//获取图标（从资源文件获取图标）
	public static extern int ExtractIcon(int hand, string path, int d);
	
	/// <summary>
	/// Used by LoadFonts to read the vertical pixel density of the container form's device context.
	/// </summary>
	[System.Runtime.InteropServices.DllImport("gdi32.dll")]
	private static extern int GetDeviceCaps(System.IntPtr hdc, int cap);
	#endregion
	
	#region
	internal System.Windows.Forms.NotifyIcon notifyIcon1;
	public string desktopDir;						//Matters主文件
	public string userIconPath;						//用户的图标存放目录
	public string userLinkPath;						//用户的快捷方式文件存放目录
	public string userPath;							//以用户名为目录名的用户目录
	
	internal string matterPath;						//用户自己的matter目录
	
	private string allUserWindowdesk;				//allUser桌面的路径
	private string currentUserdesk;					//当前用户桌面的路径
	
	private string myDocument;						//我的文档的路径
	#endregion
	
	#region
	private string Iname;							//链接名字
	/// <summary>
	/// This is the translation of the whole icon page. FrameMove builds the page matrix from it,
	/// Messages changes pageZ for zoom, LocationTo changes pageX and pageY for panning, and
	/// saveSets stores all three.
	/// </summary>
	internal float pageZ,pageX,pageY;
	/// <summary>
	/// This is the camera position in x and y. draw looks straight along +Z from (viewX, viewY, 0).
	/// </summary>
	internal float viewX,viewY;
	/// <summary>
	/// These set where the grid starts: countPoint puts slot 0 at (-lex, ley), that is (-60, 40),
	/// and steps 20 units right and down from there.
	/// </summary>
	private float lex = 60;
	private float ley = 40;
	public Device device;
	public Mesh iconMesh;
	/// <summary>
	/// This is the pixel size of the images pasteIcons writes. Every other image path here uses 32.
	/// </summary>
	private int iconSize = 128;
	public Mesh mouseMesh;
	public Microsoft.DirectX.Direct3D.Material[] iconMaterial;
	public Microsoft.DirectX.Direct3D.Material[] mouseMaterial;
	private Microsoft.DirectX.Direct3D.Texture[] mouseTexture;
	private Microsoft.DirectX.Direct3D.Texture mouseBackTexture;
	public PresentParameters presentParams;
	public GraphicsFont drawingFont;
	/// <summary>
	/// Stays null until LoadFonts runs in the constructor.
	/// </summary>
	internal Microsoft.DirectX.Direct3D.Font firstFont = null;
	internal ArrayList iconList;					//3d图标集合
	private ArrayList ScreenPoint;					//3d图标排列的位置集合
	private DesktopWorld mat;						//桌面3d界面及相关信息
	public Mesh screenMesh;							//桌面3d界面
	private Matrix screenMatrix;					//桌面3d界面的矩阵，以求偏移3d界面和鼠标拾取信息
	/// <summary>
	/// Holds the last point picked on the pick plane. It is the anchor that LocationTo measures
	/// moves from, and the place where draw shows the click effect.
	/// </summary>
	private Vector3 oldMove;
	public Matrix view;
	private Matrix matProj;
	internal Cont cont;
	
	private TimerForm tim;							//定时器
	private int indexPoint;							//当前用户的icon的迭代位置
	public bool screenActive;						//桌面可操作
	
	public ArrayList iconsSelects;					//选择的图标集合
	public float Xangle,Yangle;
	/// <summary>
	/// While false, FrameMove and draw skip the icons, and Messages handles only the click path.
	/// </summary>
	public bool ShowIcons;
	
	/// <summary>
	/// (x0, y0) is the press origin and (x, y) the latest cursor position. Messages sets them, and
	/// FrameMove turns their difference into angles or offsets.
	/// </summary>
	private int x0, y0, x, y;
	/// <summary>
	/// FrameMove adds the left-drag offset to these every frame while the left button is held.
	/// </summary>
	private float pox,poy;
	private MouseButtons mouse;
	public Keys keys;
	/// <summary>
	/// Zable is the depth-test setting that draw applies to icons and that sets.data stores.
	/// WorldScreen puts the page at depth 0 in FrameMove.
	/// </summary>
	internal bool Zable, WorldScreen;
	/// <summary>
	/// This is true between a left press and its release. MouseDrag writes the rectangle only while
	/// it is set.
	/// </summary>
	private bool dragshow;
	/// <summary>
	/// This is the frame counter of the click effect. Messages sets it to 0 on a click, and draw
	/// advances it.
	/// </summary>
	private int mouseplay;
	private Matrix mouseMatrix;
	internal int ver;
	/// <summary>
	/// Holds six screen-space vertices, two triangles, for the selection rectangle. It is made in
	/// the Default pool by the constructor and filled by MouseDrag.
	/// </summary>
	private Microsoft.DirectX.Direct3D.VertexBuffer dragBuffer;
	#endregion
	/// <summary>
	/// Creates firstFont in bold with the given face, at 9 points scaled to the container's pixel
	/// density.
	/// </summary>
	internal void LoadFonts(String fontName)
	{
		int fontHeight,pixelSize;
		int LOGPIXELSY=90,fontSize=9;
		// The device context is borrowed from the Cont form and released before the font is
		// created, because the pixel density is the only value needed from it.
		using(System.Drawing.Graphics g = this.cont.CreateGraphics())
		{
			IntPtr hdc = g.GetHdc();
			pixelSize = GetDeviceCaps(hdc, LOGPIXELSY);
			g.ReleaseHdc(hdc);
		}
        // Converts a point size to a negative Direct3D font height, meaning character height in
        // pixels. At 9 points and 96 pixels per inch this gives -(9*96/72) = -12.
        fontHeight=-(fontSize*pixelSize/72);
        firstFont = new Microsoft.DirectX.Direct3D.Font(device, fontHeight,
            0, FontWeight.Bold, 0, false, CharacterSet.Default,
            Precision.Default, FontQuality.Default,
            PitchAndFamily.DefaultPitch, fontName);
	}
	/// <summary>
	/// Sets defaults, makes the pick plane, font and drag buffer, and loads the default drag
	/// texture. Folder paths and icons come later from set3dIcons or ReCreate. setup must run
	/// before icons are built or picked, because iconPath uses mat and deskLostFocus uses iconMesh.
	/// </summary>
	public Desktop(Device device, PresentParameters presentParams,Cont cont)
	{
		fontColor=Color.White;
		ShowIcons = true;
		this.showIconText = true;
		this.screenActive = true;
		desktopDir = Application.StartupPath+@"\desktop3d";
		matterPath=desktopDir+@"\Matters";
		this.device = device;
		this.presentParams = presentParams;
		//保存桌面图标的集合和表示位置的集合
		iconList = new ArrayList();
		ScreenPoint = new ArrayList();
		//定义当前选择图标的集合
		iconsSelects = new ArrayList();
		//确定3d界面初始的位置(相对于我们这个位置，我们看到的是界面)
		pageX = -22.915f;
		pageY = 16.43f;
		pageZ = 160;
		//刷新的cont控制模块
		this.cont = cont;
		//创建一个较大的平面用来接收鼠标拾取射线，屏幕大小有限所以要把我们画的图标加到这个面里面（其实是加图标的那个平面大小有限，所以要放大了）
		screenMesh = Mesh.Polygon(this.device, 100000.0f, 4);
		// LoadFonts uses both device and cont, so it runs only after both are assigned.
		LoadFonts(this.cont.Font.Name);
		//用来存画的2d矩形数据
		dragBuffer = new VertexBuffer(typeof(CustomVertex.TransformedColoredTextured), 6, device, 0, CustomVertex.TransformedColoredTextured.Format, Pool.Default);
		// Loaded by path, so loadMouseDragTexture makes the image translucent. A missing file
		// leaves mouseBackTexture null.
		loadMouseDragTexture(desktopDir + @"\mouse\默认.jpg",null);
   }
#region 得到图标相关操作
   /// <summary>
   /// A bitmap, when given, takes priority over the path. When both are null the current texture is
   /// disposed and cleared, and this throws if there is none yet. All exceptions are swallowed, so
   /// a failed load from a path leaves no texture.
   /// </summary>
   internal void loadMouseDragTexture(string path,Bitmap bitmap){
   	try
   	{
   		if(bitmap!=null){
   			if(mouseBackTexture != null)
	   			mouseBackTexture.Dispose();
	   		mouseBackTexture = Texture.FromBitmap(device,bitmap, Usage.None, Pool.Managed);
   		}else if(path!=null){
	   		if(mouseBackTexture != null)
	   			mouseBackTexture.Dispose();
	   		mouseBackTexture=null;
		   	Bitmap bmp1=new Bitmap(path);
		   	//调整黑色及其附近颜色透明
		   	bmp1.MakeTransparent(System.Drawing.Color.Black);
		   	// Every pixel's alpha is capped at 100. Black pixels, already made fully transparent,
		   	// stay at 0, and an opaque pixel at 255 drops to 100, so the whole image becomes
		   	// partly see-through.
		   	for (int i=0; i<bmp1.Width; i++) 
			{ 
				for (int j=0; j<bmp1.Height; j++) 
				{
					Color c1=bmp1.GetPixel(i,j);
						bmp1.SetPixel(i,j,Color.FromArgb(Math.Min((int)c1.A, 100), c1.R, c1.G, c1.B));
				}
			}
		   	
		   	mouseBackTexture = Texture.FromBitmap(device,bmp1, Usage.None, Pool.Managed);
   		}else
   		{
	   		mouseBackTexture.Dispose();
	   		mouseBackTexture=null;
   		}
   	}catch(Exception ex)
   	{
   	}
   }
   /// <summary>
   /// 修改桌面模型
   /// </summary>
   internal void iconReload()
   {
   	// Disposes the shared icon model and loads default.x again, with the same ambient-from-diffuse
   	// materials as setup. If loading throws, iconMesh and iconMaterial stay null.
   	if(iconMesh!=null)
   	{
   		iconMesh.Dispose();
   		iconMesh=null;
   	}
   	iconMaterial=null;
  	ExtendedMaterial[] materials = null;
  	string ico=desktopDir + @"\screen\meshicon";
   	//加载模板类模型
	string name1 = ico + @"\default.x";
	iconMesh = Mesh.FromFile(name1, MeshFlags.SystemMemory, device, out materials);
	iconMaterial = new Microsoft.DirectX.Direct3D.Material[materials.Length];
	for (int i = 0; i < materials.Length; i++)
	{
		iconMaterial[i] = materials[i].Material3D;
		// Ambient is copied from Diffuse so that the gray ambient render state set in draw lights
		// each subset in its own colour.
		iconMaterial[i].Ambient = iconMaterial[i].Diffuse;
	}
   }
   /// <summary>
   /// 加载图标模板类模型（文件夹）
   /// </summary>
   /// <param name="mat">桌面对象</param>
   internal void setup(DesktopWorld mat)
   {
   	// mat is stored first, because iconPath passes its window handle to ExtractIcon.
   	this.mat=mat;
   	ExtendedMaterial[] materials = null;
   	string ico=desktopDir + @"\screen\meshicon";
   	//加载模板类模型
	string name1 = ico + @"\default.x";
	iconMesh = Mesh.FromFile(name1, MeshFlags.SystemMemory, device, out materials);
	iconMaterial = new Microsoft.DirectX.Direct3D.Material[materials.Length];
	for (int i = 0; i < materials.Length; i++)
	{
		iconMaterial[i] = materials[i].Material3D;
		iconMaterial[i].Ambient = iconMaterial[i].Diffuse;
	}
	//加载图标鼠标效果
	materials=null;
	string mou1 = desktopDir + @"\mouse\mouse.x";
	mouseMesh = Mesh.FromFile(mou1, MeshFlags.SystemMemory, device, out materials);
	mouseMaterial = new Microsoft.DirectX.Direct3D.Material[materials.Length];
	for (int i = 0; i < materials.Length; i++)
	{
		mouseMaterial[i] = materials[i].Material3D;
		mouseMaterial[i].Ambient = mouseMaterial[i].Diffuse;
	}

	// Five click-effect frames, light0.jpg to light4.jpg, match the 0 to 4 range of mouseplay in
	// draw.
	mouseTexture=new Microsoft.DirectX.Direct3D.Texture[5];
	mou1 = desktopDir + @"\mouse\bomb\light";
	string path;
	for (int i=0;i<5;i++){
		//加载图标鼠标效果纹理
		
		path = mou1 + i.ToString() + ".jpg";
		mouseTexture[i] = TextureLoader.FromFile(device, path);
   	}
	// The settings file is read in the order saveSets writes it: a header string, the font colour,
	// Zable, pageX, pageY, pageZ, showIconText, iconMoveY and iconMoveX. Changing the order in one
	// method needs the same change in the other. A short or corrupt file is swallowed, and any
	// fields read before the failure keep their new values.
	System.IO.FileStream fs=null;
	System.IO.BinaryReader read=null;
	string sets=desktopDir + @"\sets.data";
	try{
	if(System.IO.File.Exists(sets)){
		fs=new System.IO.FileStream(sets, System.IO.FileMode.Open,System.IO.FileAccess.Read);
		read=new System.IO.BinaryReader(fs);
		// The header string is read only to move past it. Its value is never checked.
		string begin=read.ReadString();
		// The colour is stored as a 32-bit ARGB int, the form saveSets writes with ToArgb.
		int color=read.ReadInt32();
		fontColor=System.Drawing.Color.FromArgb(color);
		Zable=read.ReadBoolean();
		pageX=read.ReadSingle();
		pageY=read.ReadSingle();
		pageZ=read.ReadSingle();
		showIconText = read.ReadBoolean();
		iconMoveY = read.ReadBoolean();
		iconMoveX = read.ReadBoolean();
		read.Close();
		fs.Close();
	}
	}catch(Exception ex){
	if(read!=null)read.Close();
	if(fs!=null)fs.Close();}
   }
  
   /// <summary>
   /// Adds icons only for links that have no cached .jpg yet. New icons take the ScreenPoint slots
   /// from the current iconList count onward, and ScreenPoint grows when they run out.
   /// </summary>
   internal void UpdateDesktop(){
   	System.IO.FileStream fs=null;
	// moveLink refreshes userLinkPath from the real desktops first, so items newly placed on a
	// desktop show up here as new link files.
	moveLink();
	string[] allfile=System.IO.Directory.GetFiles(userLinkPath);
	string fileName = null;
	Icon icons=null;
	// indexPoint starts at the count of existing icons, so each new icon goes into the next free
	// grid slot.
	indexPoint = iconList.Count;
	for (int i = 0; i < allfile.Length; i++)	//创建一用户在桌面上放置的快捷方式文件夹关联的图片
	{
		fileName = System.IO.Path.GetFileName(allfile[i]);
		//图片存在就不创建
		{
			// A bitmap is made for every file in the folder, but it is only written out for links
			// that have no cached image yet.
			Bitmap bmp=new Bitmap(32,32);
			System.Drawing.Graphics mGraphics = System.Drawing.Graphics.FromImage(bmp); 
			mGraphics.Clear(System.Drawing.Color.Black);
			string uIconPath = userIconPath + fileName + ".jpg";
	   		// The existing .jpg is what marks a link as already shown. A link whose image was
	   		// cached earlier gets no new Icon3d from this method.
	   		if(!System.IO.File.Exists(uIconPath))
	   		{
				fs = new System.IO.FileStream(uIconPath, System.IO.FileMode.Create, System.IO.FileAccess.Write); 
				icons = iconPath(allfile[i]); 	//将快捷方式关联文件的图标保存的用户图标目录的相关文件夹下
				// When no icon is found, an empty .jpg is still left behind, so that link also
				// counts as cached on the next update.
				if(icons!=null)
				{
					mGraphics.DrawImage(icons.ToBitmap(), 0, 0, bmp.Width, bmp.Height);
					bmp.Save(fs,System.Drawing.Imaging.ImageFormat.Jpeg);
				}
				fs.Close();
				// Only .lnk files become 3D icons. Other files in the links folder only get an
				// image.
				if(allfile[i].EndsWith(".lnk")){
					Icon3d icon3d = new Icon3d(this);
					icon3d.loadTexture(allfile[i],userIconPath);
					//得到新的图标的位置
					if (indexPoint >= ScreenPoint.Count)
						countPoint(indexPoint + 1);
					// After growth, countPoint has cleared and rebuilt the grid with at least
					// indexPoint + 1 slots. Icons made earlier keep the Vector3 they were given,
					// so only the new icon reads the new list.
					icon3d.point = (Vector3)ScreenPoint[indexPoint];
					iconList.Add(icon3d);
					indexPoint++;
				}
	   		}
			mGraphics.Dispose();
			bmp.Dispose();
		}
	}
   }
   /// <summary>
   /// 刷新桌面的icon和相关信息
   /// </summary>
   internal void ReCreate()
   {
		// Resets the page position and visibility to the constructor defaults before rebuilding.
		// The folder paths below are derived again from the logged-on user name.
		pageX = -22.915f;
		pageY = 16.43f;
		pageZ = 160;
   		ShowIcons = true;
		screenActive = true;
		//清空图标列表和位置列表，重新创建新的图标列表和位置列表
		ScreenPoint.Clear();
		// A fresh list is assigned, and iconsSelects is cleared because its entries belong to the
		// old list.
		iconList = new ArrayList();
		//清空上次被选择的图标集合
		iconsSelects.Clear();
		//创建当前登录用户的桌面图标目录和快捷方式的目录
		string userName = System.Windows.Forms.SystemInformation.UserName;
		userPath = desktopDir + @"\screen\users\" + userName;
		//用来存该用户的快捷方式的历史图像
		userIconPath = userPath + @"\icons\";		//存放图片文件夹
		userLinkPath = userPath + @"\links\";		//存放快捷方式文件夹
		
		
		System.IO.FileStream fs=null;
		// The user folders must exist before moveLink writes link files into them.
		createDesksysFile(userPath);
		moveLink();
		string[] allfile = System.IO.Directory.GetFiles(userLinkPath);		//得到用户桌面快捷方式图标路径,创建3dtexture只是个大概，不能直接创建和文件一样多的texture，了为节约时间
		//根据文件快捷的文件个数创建3d平台到显示的X，Y个数
		if (ScreenPoint.Count <= allfile.Length)
			countPoint(allfile.Length);
		//创建一用户在桌面上放置的快捷方式文件包含的文件的图片
		string fileName=null;
		Icon icons=null;
		for (int i = 0; i < allfile.Length; i++)	//创建一用户在桌面上放置的快捷方式文件夹关联的图片
		{
			fileName=System.IO.Path.GetFileName(allfile[i]);
			Bitmap bmp=new Bitmap(32,32);
			System.Drawing.Graphics mGraphics = System.Drawing.Graphics.FromImage(bmp); 
			mGraphics.Clear(System.Drawing.Color.Black);
			// FileMode.Create truncates any cached image. When no icon is found, the file is left
			// as an empty .jpg.
			fs=new System.IO.FileStream(userIconPath + fileName + ".jpg", System.IO.FileMode.Create, System.IO.FileAccess.Write);
			icons = iconPath(allfile[i]);				//将快捷方式关联文件的图标保存的用户图标目录的相关文件夹下
			if(icons!=null)
			{
				mGraphics.DrawImage(icons.ToBitmap(), 0, 0, bmp.Width, bmp.Height);
				bmp.Save(fs,System.Drawing.Imaging.ImageFormat.Jpeg);
			}
			fs.Close();
			mGraphics.Dispose();
			bmp.Dispose();
		}
		// sysIcons runs after the per-link images are written, so a shared image with the same
		// file name replaces the user's cached one.
		sysIcons();
		// If createIcon3d throws, the icons built up to that point stay in iconList and the method
		// returns quietly.
		if(System.IO.Directory.Exists(userPath))
		{
			try{
				createIcon3d();
			}catch(Exception ex){
				return;
			}
		}
   }
   /// <summary>
   /// 创建对应的桌面大小的图标和对应位置
   /// </summary>
   internal void createIcon3d(){
   	// The slot index is the file's position in the folder, not a count of links. For files a.lnk,
   	// b.txt, c.lnk, c.lnk takes slot 2 and slot 1 stays empty.
   	string[] allfile=System.IO.Directory.GetFiles(userLinkPath);
	int length=allfile.Length;
	// countPoint(length) makes at least length slots, so ScreenPoint[i] is in range for every
	// file. With no files it falls back to the count of images, and the loop does not run.
	countPoint(length);
	for (int i = 0; i < length; i++){
   		if(allfile[i].EndsWith(".lnk")){
			Icon3d icon3d = new Icon3d(this);
			icon3d.loadTexture(allfile[i],userIconPath);
			//得到新的图标的位置
			icon3d.point = (Vector3)ScreenPoint[i];
			iconList.Add(icon3d);
   		}
	}
	// indexPoint counts every file, so UpdateDesktop continues after the last slot here.
	indexPoint=length;
   }
	/// <summary>
	/// 读取当前用户的桌面图标路径和超级链接的路径，创建对应文件，然后创建对应的界面图标和链接图像
	/// </summary>
	internal void set3dIcons()
	{
		//桌面的路径计算
		if(allUserWindowdesk==null)
		{
			// The shell folder paths are read from the registry only while allUserWindowdesk is
			// null. Later calls reuse allUserWindowdesk, currentUserdesk and myDocument.
			Microsoft.Win32.RegistryKey HKLM = Microsoft.Win32.Registry.LocalMachine;
			Microsoft.Win32.RegistryKey explorer = HKLM.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders");
			//获取所有用户桌面的文件夹目录名称
			allUserWindowdesk=(string)explorer.GetValue("Common Desktop");
			
			
			
			Microsoft.Win32.RegistryKey HKCU = Microsoft.Win32.Registry.CurrentUser;
			Microsoft.Win32.RegistryKey desktop = HKCU.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders");
			//获取当前用户桌面的文件夹目录名称
			currentUserdesk=(string)desktop.GetValue("Desktop");
			//获取my doument的文件夹目录名称
			myDocument=(string)desktop.GetValue("Personal");
		}
		//创建 当前登录用户的桌面图标目录和快捷方式的目录
		string userName=System.Windows.Forms.SystemInformation.UserName;
		userPath = desktopDir + @"\screen\users\" + userName;
		userIconPath = userPath + @"\icons\";		//存放图片文件夹
		userLinkPath = userPath + @"\links\";		//存放快捷方式文件夹
		// An existing user folder means the links and images are already there, so only the 3D
		// icons are created. The first run builds them from the real desktops instead.
		if(System.IO.Directory.Exists(userPath)){
			try{
				createIcon3d();
			}catch(Exception ex){
				return;
			}
		}else{
			System.IO.FileStream fs=null;
			createDesksysFile(userPath);
			moveLink();
			string[] allfile=System.IO.Directory.GetFiles(userLinkPath);
			string fileName = null;
			Icon icons=null;
			for (int i = 0; i < allfile.Length; i++)	//创建一用户在桌面上放置的快捷方式文件夹关联的图片
			{
				fileName=System.IO.Path.GetFileName(allfile[i]);
				
				Bitmap bmp=new Bitmap(32,32);
				System.Drawing.Graphics mGraphics = System.Drawing.Graphics.FromImage(bmp); 
				mGraphics.Clear(System.Drawing.Color.Black);
				fs=new System.IO.FileStream(userIconPath + fileName + ".jpg", System.IO.FileMode.Create, System.IO.FileAccess.Write); 
				icons=iconPath(allfile[i]);	 	//将快捷方式关联文件的图标保存的用户图标目录的相关文件夹下 
				if(icons!=null)
				{
					mGraphics.DrawImage(icons.ToBitmap(), 0, 0, bmp.Width, bmp.Height);
					bmp.Save(fs,System.Drawing.Imaging.ImageFormat.Jpeg);
				}
				fs.Close();
			}
			// Same order as ReCreate: per-link images first, then the shared images, then the 3D
			// icons.
			sysIcons();
			if(System.IO.Directory.Exists(userPath)){
				try{
					createIcon3d();
				}catch(Exception ex){
					return;
				}
			}
		}
	}
	/// <summary>
	/// Copies the shared images from screen\sys into the user's icon folder, overwriting the user
	/// copies. Each file is cleared to Normal so that a read-only source does not block a later
	/// overwrite or delete.
	/// </summary>
	internal void sysIcons()
	{
		string desktopSys =desktopDir + @"\screen\sys";
		string des=null;
		string[] f=System.IO.Directory.GetFiles(desktopSys);
		for(int i=0;i<f.Length;i++)
		{
			des=userIconPath+System.IO.Path.GetFileName(f[i]);
			try{
				// Each file has its own try, so one file that fails to copy is skipped and the
				// rest are still copied.
				System.IO.File.Copy(f[i], des, true);
				System.IO.File.SetAttributes(des, System.IO.FileAttributes.Normal);
			}catch(Exception ex){}
		}
	}
	/// <summary>
	/// 得到桌面图像资源目录的真是图像
	/// </summary>
	/// <param name="pathName">桌面快捷方式的绝对路径名称</param>
	/// <returns>返回对应桌面快捷方式的图像目录的资源文件图像</returns>
	internal System.Drawing.Icon iconPath(string pathName){
		// Iname is reset on each call and set as a side effect to the display name found below. It
		// stays null when no branch sets it.
		System.Drawing.Icon icon=null;
		Iname=null;
		string pa=null;
		// Links are resolved to their target through the AxLinkers control. Any other path is used
		// as given. The check covers only the all-lowercase and all-uppercase extension.
		if(pathName.EndsWith(".lnk")||pathName.EndsWith(".LNK"))
			pa=getLink(pathName,false);
		else
			pa=pathName;
		try{
		// An empty link target leads to the link's own icon location, read as "path,index". The
		// index after the comma is passed to ExtractIcon.
		if(pa==""){//没有上面的格式，就是文件夹
			pa=getLink(pathName,true);
			
			// Iname is the link's file name without its extension. For C:\d\Notes.lnk, the last
			// backslash and the last dot give Notes.
			int po=pathName.LastIndexOf(".");
			int f=pathName.LastIndexOf("\\");
			if(f>-1)
			Iname = pathName.Substring(f+1,po-f-1);
			// Both branches split the location at the first comma into a file and an index. For
			// C:\a\b.dll,3, ExtractIcon gets C:\a\b.dll and index 3.
			string location=System.IO.Path.GetFullPath(pa);
			int value=0;
			if(location[0]=='"')//快捷方式指向ico的设计
			{
				int r=location.IndexOf(",");
				if (r>-1){
					string c = location.Substring(r + 1);
					string d = location.Substring(0,r);
					int b2 = int.Parse(c);
					value=ExtractIcon(this.mat.Handle.ToInt32(),d,b2);
					icon = System.Drawing.Icon.FromHandle((System.IntPtr)value); 
				}
			}
			else
			{
				int r=location.IndexOf(",");
				if (r>-1){
					string c = location.Substring(r+ 1);
					string d = location.Substring(0,r);
					int b2 = int.Parse(c);
					value=ExtractIcon(this.mat.Handle.ToInt32(),d,b2);
					icon = System.Drawing.Icon.FromHandle((System.IntPtr)value); 
				}
			}
			// With no comma in the icon location, the first icon of that location itself is tried.
			if(icon==null){
				value=ExtractIcon(this.mat.Handle.ToInt32(),pa,0);
				icon = System.Drawing.Icon.FromHandle((System.IntPtr)value);
			}
		}
		// The registry chain runs from the extension key, to its ProgID, to DefaultIcon. The first
		// value of DefaultIcon is taken as "path,index".
		if(System.IO.File.Exists(pa))//是文件
		{
			int po=pa.LastIndexOf(".");
			
			if(po>-1){
			// c is the extension with its dot, such as .txt, used as the key under ClassesRoot.
			string c=pa.Substring(po);
			int f=pathName.LastIndexOf(".");
			int f1=pathName.LastIndexOf("\\");
			// Iname comes from pathName, the link, not from the resolved target, so a link keeps
			// its own name.
			if(f1>-1)
				Iname = pathName.Substring(f1+1,f-f1-1);
			
			Microsoft.Win32.RegistryKey pFileRoot=Microsoft.Win32.Registry.ClassesRoot;
			Microsoft.Win32.RegistryKey pTypeReg=pFileRoot.OpenSubKey(c);
			
			string as1=(string)pTypeReg.GetValue("");
			Microsoft.Win32.RegistryKey pToDoReg=pFileRoot.OpenSubKey(as1);
			Microsoft.Win32.RegistryKey pDefaultIconReg=pToDoReg.OpenSubKey("DefaultIcon");
			string[] to1 = pDefaultIconReg.GetValueNames();
			as1=(string)pDefaultIconReg.GetValue(to1[0]);
			
			int value=0;
			if(as1[0]=='"')
			{
				int r=as1.IndexOf(",");
				if (r>-1){
					string c2 = as1.Substring(r+ 1);
					// Only in this branch are quotes trimmed from the file part before it reaches
					// ExtractIcon.
					string d = as1.Substring(0,r).Trim('"');
					int b2 = int.Parse(c2);
					value=ExtractIcon(this.mat.Handle.ToInt32(),d,b2);
					icon = System.Drawing.Icon.FromHandle((System.IntPtr)value);
				}
			}
			else
			{
				int r=as1.IndexOf(",");
				if (r>-1){
					string c2 = as1.Substring(r+ 1);
					string d = as1.Substring(0,r);
					int b2 = int.Parse(c2);
					value=ExtractIcon(this.mat.Handle.ToInt32(),d,b2);
					icon = System.Drawing.Icon.FromHandle((System.IntPtr)value);
				}
			}
			// If the DefaultIcon entry has no comma, the executable's own first icon is used, but
			// only for .exe targets.
			if(icon==null&&pa.EndsWith(".exe")){
				value=ExtractIcon(this.mat.Handle.ToInt32(),pa,0);
				icon = System.Drawing.Icon.FromHandle((System.IntPtr)value);
			}
		}}//是目录
		// A folder target takes its name as described below. Every folder gets the same icon, the
		// one named by the DefaultIcon value of the Directory class.
		if(System.IO.Directory.Exists(pa))
		{
			int f2=pa.LastIndexOf(@"\");
			if(f2>-1)
			{
				// A link to a folder shows the link's own name. A folder given directly shows the
				// folder's last path segment.
				if(pathName.EndsWith(".lnk")||pathName.EndsWith(".LNK")){//如果快捷方式指向文件夹，则快捷方式用自己的名字，否则就用指向文件夹的名字
				int f=pathName.LastIndexOf(".");
				int f1=pathName.LastIndexOf("\\");
				Iname = pathName.Substring(f1+1,f-f1-1);
				}
				else
					Iname = pa.Substring(f2+1);

			Microsoft.Win32.RegistryKey pFileRoot=Microsoft.Win32.Registry.ClassesRoot;
			Microsoft.Win32.RegistryKey pTypeReg=pFileRoot.OpenSubKey("Directory");
			Microsoft.Win32.RegistryKey pDefaultIconReg=pTypeReg.OpenSubKey("DefaultIcon");
			string[] to1 = pDefaultIconReg.GetValueNames();
			string as1=(string)pDefaultIconReg.GetValue(to1[0]);
			int value=0;
			if(as1[0]=='"')
			{
				int r=as1.IndexOf(",");
				if (r>-1){
					string c = as1.Substring(r+ 1);
					string d = as1.Substring(0,r);
					int b2 = int.Parse(c);
					value=ExtractIcon(this.mat.Handle.ToInt32(),d,b2);
					icon = System.Drawing.Icon.FromHandle((System.IntPtr)value);
				}
			}
			else
			{
				int r=as1.IndexOf(",");
				if (r>-1){
					string c = as1.Substring(r + 1);
					string d = as1.Substring(0,r);
					int b2 = int.Parse(c);
					value=ExtractIcon(this.mat.Handle.ToInt32(),d,b2);
					icon = System.Drawing.Icon.FromHandle((System.IntPtr)value);
				}
			}
		}}
		}catch(Exception ex){}
		// Any failure along the way, such as a missing registry key or an index that does not
		// parse, is swallowed. The icon found by then is returned, which may be null.
		return icon;
	}
	/// <summary>
	/// 创建图标对应的位置
	/// </summary>
	/// <param name="count">数量</param>
	private void countPoint(int count)
	{
		// A count of 0 or less falls back to the number of files in userIconPath. If that is also
		// 0, the grid still gets its first slot.
		double length=0;
		if (count > 0)
			length= count;
		else
			length = System.IO.Directory.GetFiles(userIconPath).Length;

		//得到桌面设置的最佳平铺方式
		double value = Math.Sqrt(length);
		int value1 = (int)value;
		// Rounds up only when the square root is not whole, so 9 files keep a side of 3.
		if (value > value1){ 
			value ++;}
		value1 = (int)value;
		
		// The list is cleared first, so earlier positions are lost even when the new grid is
		// smaller.
		ScreenPoint.Clear();
		//图标初始化位置
		Vector3 point = new Vector3(0-lex, 0+ley, 0);
		ScreenPoint.Add(point);
		// Ring i adds column i from the top down (i+1 slots), then row i from the left (i slots),
		// so a side of s gives s*s slots 20 units apart. For count 5 the side is 3 and 9 slots are
		// made: (-60,40); then (-40,40), (-40,20), (-60,20); then x=-20 at y 40, 20, 0, and y=0 at
		// x -60, -40.
		for (int i = 1; i < value1; i++){ 
			for (int j=0;j<=i;j++){
				Vector3 point1 = new Vector3(i*20-lex, ley-j*20, 0);
				ScreenPoint.Add(point1);}
			for (int j=0;j<i;j++){
				Vector3 point2 = new Vector3(j*20-lex, ley-i*20, 0);
				ScreenPoint.Add(point2);}
		}
	}
	/// <summary>
	/// 重新更新图标位置(按照首次登入的显示位置一样)
	/// </summary>
	internal void lineIcon(){
		// Gives icons back their grid slots in list order and zeroes their rotation. If
		// ScreenPoint has fewer slots than icons, the exception ends the loop and the rest keep
		// their positions.
		int length = iconList.Count;
		try{
			for (int i = 0; i < length; i++)
			{
				Icon3d icon = (Icon3d)iconList[i];
				icon.point = (Vector3)ScreenPoint[i];
				icon.Xangle=0;
				icon.Yangle=0;
			}
		}catch(Exception ex){}
	}
#endregion

	#region 桌面上图标创建快捷方式和获取快捷方式资源文件
	/// <summary>
	/// 创建快捷方式
	/// </summary>
	/// <param name="file">原文件名</param>
	/// <param name="linkFile">快捷方式文件名，如果没有.lnk就添加上</param>
	public void createLink(string file, string linkFile)
	{
		// The extension is added when missing, so moveLink can pass bare folder names.
		string linkFile1=linkFile;
		try
		{
			if (linkFile.EndsWith(".lnk")||linkFile.EndsWith(".LNK")){
			}else
				linkFile1 = linkFile+".lnk";
			// Any failure in the control is swallowed, so callers cannot tell whether the link was
			// written.
			this.cont.axLinkers1.CreateLink(file, linkFile1);
		}
		catch (Exception ex){
		}
	}
	/// <summary>
	/// 得到快捷方式资源文件,快捷方式图标一般没有
	/// </summary>
	/// <param name="fil">快捷方式文件名</param>
	/// <param name="iconPath1">是否查找快捷方式内部的图标资源文件</param>
	/// <returns>返回快捷方式资源文件</returns>
	public string getLink(string fil,bool iconPath1){
		// Returns null for a null name or when the control throws. Otherwise it returns the link's
		// target, or, with iconPath1, the link's icon location. iconPath treats an empty target as
		// a sign to read the icon location.
		string value=null;
		if (fil != null){
			try{
				if(!iconPath1)
					value = this.cont.axLinkers1.GetLinkPath(fil);
				else
					value = this.cont.axLinkers1.GetLinkIconPath(fil);
			}
			catch (Exception ex){}
		}
		return value;
	}
	#endregion
	
	#region 我们在桌面更新，渲染，鼠标消息的处理分发
	/// <summary>
	/// 更新桌面
	/// </summary>
	/// <param name="eltime"></param>
	internal void FrameMove(float eltime)
	{
		// elapsedTime advances at one third of the frame time.
		elapsedTime += eltime/3;
		// With the right button held, Xangle and Yangle become the raw pixel offset from the press
		// point: x - x0 = 30 gives Xangle 30, since eltime_3 is 1. With the left button held, pox
		// and poy add that offset again every frame.
		if (ShowIcons)
		{
			float eltime_3 = 1;
			if (mouse.Equals(MouseButtons.Right))
			{
				Yangle = (y - y0) * eltime_3;
				Xangle = (x - x0) * eltime_3;
			}else if (mouse.Equals(MouseButtons.Left))
			{
				pox += (x - x0);
				poy += (y - y0);
			}
			//这是外部命令和动画结合的90度旋转作准备
			float f;
			// In WorldScreen mode the icons are placed at depth 0 and pageZ is ignored.
			if (this.WorldScreen)
				f = 0;
			else
				f = this.pageZ;
			// Every icon's FrameMove gets the same page translation.
			Matrix matrix = Matrix.Translation(pageX, pageY, f);
			int length = iconList.Count;
			for (int i = 0; i < length; i++)
			{
				Icon3d icon = (Icon3d)iconList[i];
				icon.FrameMove(matrix);
			}
		}
	}
	/// <summary>
	/// 渲染桌面图标
	/// </summary>
	internal void draw()
	{
		if (ShowIcons)
		{
			//渲染前一些设置
			float aspect = (float)device.PresentationParameters.BackBufferWidth / device.PresentationParameters.BackBufferHeight;
			device.Transform.Projection = Matrix.PerspectiveFovLH(0.7853982f, aspect, 1f, 5000f);
			
			// The texture stage operations and the view matrix are saved here and restored at the
			// end, so other renderers sharing the device see their own state.
			TextureOperation colorOperation=device.TextureState[0].ColorOperation;
			TextureOperation alphaOperation=device.TextureState[0].AlphaOperation;
			
			Matrix oldView = device.GetTransform(TransformType.View);
			// The camera sits at (viewX, viewY, 0) and looks along +Z with +Y up, so changing
			// viewX or viewY slides the view without turning it. Picking reads this same view
			// field.
			view = Matrix.LookAtLH(new Vector3(viewX, viewY, 0f), new Vector3(viewX, viewY, 1f), new Vector3(0f, 1f, 0f));
			// Zable decides depth testing only for the icon pass. It is set back to true after the
			// helpers are drawn.
			device.RenderState.ZBufferEnable = Zable;
			device.SetTransform(TransformType.View, view);
			int count = iconList.Count;
			device.RenderState.AlphaBlendEnable = true;
			device.RenderState.Ambient = System.Drawing.Color.Gray;
			device.RenderState.SourceBlend = Blend.SourceAlpha;
			device.RenderState.DestinationBlend = Blend.InvSourceAlpha;
			for (int i = 0; i < count; i++)
			{
				Icon3d icon = (Icon3d)iconList[i];
				icon.draw();
			}
			//渲染外部的相关辅助设备
			device.SetTexture(0,mouseBackTexture);
			// mouseplay equal to -1 draws the selection rectangle. Values 0 to 4 play one
			// click-effect frame each with additive blending. A value of 5 returns to -1.
			if(mouseplay==-1){
				device.SetStreamSource(0, dragBuffer, 0);
				device.VertexFormat = CustomVertex.TransformedColoredTextured.Format;
				device.DrawPrimitives(PrimitiveType.TriangleList,0,2);
			}else if(mouseplay<5){
				device.RenderState.SourceBlend = Blend.One;
				device.RenderState.DestinationBlend = Blend.One;
				// Additive blending with One and One means the black parts of a light frame add
				// nothing, so only the bright parts of the effect show over the scene.
				mouseMatrix = Matrix.Translation(oldMove.X,oldMove.Y, this.pageZ);
				device.SetTransform(TransformType.World, mouseMatrix);
				device.SetTexture(0, mouseTexture[mouseplay]);
				mouseMesh.DrawSubset(0);
				mouseplay++;
			}else
				mouseplay=-1;
			
			device.RenderState.ZBufferEnable = true;
			//设置回去
			device.SetTransform(TransformType.View, oldView);
			device.TextureState[0].ColorOperation=colorOperation;
			device.TextureState[0].AlphaOperation=alphaOperation;
		}
	}
	/// <summary>
	/// 拖动鼠标时栅化界面选择到的图标
	/// </summary>
	/// <param name="xx1">按下鼠标X取值</param>
	/// <param name="yy1">按下鼠标Y取值</param>
	/// <param name="xx2">移动鼠标X取值</param>
	/// <param name="yy2">移动鼠标Y取值</param>
	internal void MouseDrag(int xx1,int yy1,int xx2,int yy2)
	{
		// Sorting the corners makes a drag in any direction give the same rectangle. From (100,50)
		// to (20,80) gives left 20, right 100, top 50, bottom 80.
		int left = Math.Min(xx1, xx2);
		int right = Math.Max(xx1, xx2);
		int top = Math.Min(yy1, yy2);
		int bottom = Math.Max(yy1, yy2);
		// Messages calls MouseDrag(0,0,0,0) on release before clearing dragshow, which collapses
		// the rectangle to a point. While dragshow is false, the buffer keeps its last contents.
		if (this.screenActive && dragshow)
		{
			// Offset 0 and size 0 lock the whole buffer.
			GraphicsStream stream = dragBuffer.Lock(0, 0, LockFlags.None);
			CustomVertex.TransformedColoredTextured[] data = new CustomVertex.TransformedColoredTextured[6];
			// The colour is yellow at alpha 50, so the selection box is mostly see-through.
			int color = System.Drawing.Color.FromArgb(50,System.Drawing.Color.Yellow).ToArgb();
			// Two triangles, (right,top)(right,bottom)(left,bottom) and
			// (right,top)(left,bottom)(left,top), cover the rectangle. Rhw 1 marks them as
			// screen-space vertices, and the texture coordinates stretch the drag texture over the
			// whole box.
			data[0].X = right;
            data[0].Y = top;
            data[0].Z = 0.5f;
            data[0].Rhw = 1f;
            data[0].Color = color;
            data[0].Tu = 1f;
            data[0].Tv = 0f;
            data[1].X = right;
            data[1].Y = bottom;
            data[1].Z = 0.5f;
            data[1].Rhw = 1f;
            data[1].Color = color;
            data[1].Tu = 1f;
            data[1].Tv = 1f;
            data[2].X = left;
            data[2].Y = bottom;
            data[2].Z = 0.5f;
            data[2].Rhw = 1f;
            data[2].Color = color;
            data[2].Tu = 0f;
            data[2].Tv = 1f;
            data[3].X = right;
            data[3].Y = top;
            data[3].Z = 0.5f;
            data[3].Rhw = 1f;
            data[3].Color = color;
            data[3].Tu = 1f;
            data[3].Tv = 0f;
            data[4].X = left;
            data[4].Y = bottom;
            data[4].Z = 0.5f;
            data[4].Rhw = 1f;
            data[4].Color = color;
            data[4].Tu = 0f;
            data[4].Tv = 1f;
            data[5].X = left;
            data[5].Y = top;
            data[5].Z = 0.5f;
            data[5].Rhw = 1f;
            data[5].Color = color;
            data[5].Tu = 0f;
            data[5].Tv = 0f;
			stream.Write(data);
			dragBuffer.Unlock();
		}
	}
	/// <summary>
	/// 鼠标输入后桌面对应的反应
	/// </summary>
	/// <param name="key">当前鼠标键盘输入</param>
	/// <param name="bu">键盘按键</param>
	/// <param name="xk">当前鼠标位置X</param>
	/// <param name="yk">当前鼠标位置Y</param>
	/// <param name="keyType">用于键盘操作的类别</param>
	/// <param name="mouseType">鼠标消息类别</param>
	/// <returns>屏幕是否可用(被选中)</returns>
	public bool Messages(Keys key, System.Windows.Forms.MouseButtons bu, int xk, int yk, int keyType, int mouseType)
	{
		// mouseType 1 sets the drag origin, 0 updates a drag, and 2 ends it. Values above 3 take
		// the click path, and values above 5 only reactivate the screen.
		this.mouse = bu;
		this.keys = key;
		if (mouseType > 3)
		{
			this.mouseplay = 0;
			// The click point is turned into a 3D point first, so the click effect drawn by draw
			// appears where the user clicked.
			this.LocationTo(1);
			// Otherwise, a click that hits no icon deactivates the screen, a click on an icon
			// launches the selection with setRuns, and with icons hidden the screen is
			// deactivated.
			if (mouseType > 5)
				this.screenActive = true;
			else if (this.deskLostFocus(bu, xk, yk))
				this.screenActive = false;
			else if(this.ShowIcons)
				setRuns();
			else
				this.screenActive = false;
		}
		else if (this.ShowIcons)
		{
			float dy;
			if (mouseType == 0)
			{
				if (bu.Equals(MouseButtons.Left))
				{
					this.x = xk;
					this.y = yk;
					// With icons selected, a left drag moves them. Shift with no selection pans
					// the page. Otherwise, or with Ctrl held, the selection rectangle is drawn.
					if (keys != Keys.ControlKey)
                    {
	                        if (this.iconsSelects.Count > 0)
	                            this.LocationTo(0);
	                        else if(keys==Keys.ShiftKey)
	                        {
	                        	// x and y are assigned again here. LocationTo(3) then pans pageX
	                        	// and pageY by the move since oldMove.
	                        	x=xk;
	                        	y=yk;
	                            this.LocationTo(3);
	                        }else
	                            this.MouseDrag(this.x0, this.y0, xk, yk);
                    }
                    else
                        this.MouseDrag(this.x0, this.y0, xk, yk);
				}else if (bu.Equals(MouseButtons.Right))
				{
					this.x = xk;
					this.y = yk;
					// Shift with a right drag over empty space zooms by the larger mouse axis.
					// pageZ is kept between 10 and 1000.
					if (this.deskLostFocus(bu, xk, yk) && (keys==Keys.ShiftKey))
					{
						if (this.iconsSelects.Count == 0)
						{
							//可以改变桌面位置
							dy = this.y - this.y0;
							float dx = this.x - this.x0;
							// The larger axis wins. Dragging 30 right and 10 up gives dx 30 and dy
							// -10, so pageZ grows by 30. x0 and y0 then move to the current point,
							// so each message adds only its own step.
							if (Math.Abs(dy) < Math.Abs(dx))
								this.pageZ += dx;
							else
								this.pageZ += dy;
						}
						if (this.pageZ < 10f)
							this.pageZ = 10f;
						if (this.pageZ > 1000f)
							this.pageZ = 1000f;
						this.y0 = y;
						this.x0 = x;
					}
				}
			}
			else if (mouseType == 1)
			{
				if (bu.Equals(MouseButtons.Left))
				{
					// The press sets the drag origin. LocationTo(1) records the 3D anchor that
					// later move deltas are measured from.
					this.x0 = xk;
					this.y0 = yk;
					this.x = xk;
					this.y = yk;
					this.dragshow=true;
					this.LocationTo(1);
				}else if (bu.Equals(MouseButtons.Right))
				{
					this.x0 = xk;
					this.y0 = yk;
					this.x = xk;
					this.y = yk;
				}
			}else if (mouseType == 2){
				// Clearing the stored button and key makes FrameMove stop rotating or offsetting
				// on the next frame.
				this.keys=0;
                this.mouse=0;
                this.MouseDrag(0, 0, 0, 0);
                this.dragshow=false;
			}
			int count = this.iconsSelects.Count;
			// Each selected icon also gets the raw message so it can react on its own.
			for (int i = 0; i < count; i++)
			{
				Icon3d icon = (Icon3d)this.iconsSelects[i];
				icon.Messages(key, bu, xk, yk, keyType, mouseType);
			}
		}
		// screenActive changes here only on the click path, so a drag returns the previous state.
		return this.screenActive;
	}
	/// <summary>
	/// 是否选中的图标
	/// </summary>
	/// <param name="xx">鼠标的位置X</param>
	/// <param name="yy">鼠标的位置Y</param>
	/// <returns>当前图标能不能操作</returns>
	internal bool deskLostFocus(MouseButtons bu, int xx, int yy)
	{
		// Returns true when the ray misses every icon, and false as soon as one is hit, the first
		// in list order. With no icons it returns true.
		bool value=true;
		// Reads the projection that draw last set and the view field draw builds, so the result is
		// only meaningful after at least one draw.
		this.matProj = this.device.GetTransform(TransformType.Projection);
		Microsoft.DirectX.Matrix UserMatrix = this.view;
		Microsoft.DirectX.Matrix invUserMatrix = Microsoft.DirectX.Matrix.Invert(UserMatrix);
		
	    Vector3 vecDir = new Vector3();
		Vector3 vecOrigin = new Vector3();
		Microsoft.DirectX.Vector3 v;  
		// This converts the pixel to view space. With a width of 800, x = 400 gives
		// ((800/800)-1)/M11 = 0, the centre ray.
		v.X = (((2.0F * xx) / this.device.PresentationParameters.BackBufferWidth) - 1) / this.matProj.M11;
		v.Y = -(((2.0F * yy) / this.device.PresentationParameters.BackBufferHeight) - 1) / this.matProj.M22;
		v.Z = 1;
		
		
		int length = this.iconList.Count;
		for (int i = 0; i < length; i++)
		{
			Icon3d icon = (Icon3d)iconList[i];
			// Moving the ray into each icon's local space lets the one shared iconMesh be tested
			// against every icon.
			Microsoft.DirectX.Matrix wMatrix = Microsoft.DirectX.Matrix.Invert(icon.marix);
			Microsoft.DirectX.Matrix worldView = Microsoft.DirectX.Matrix.Multiply(invUserMatrix, wMatrix);

			// Multiplying (v.X, v.Y, 1) by the 3×3 part gives the ray direction in icon space. The
			// translation row gives the ray origin, which is the camera position mapped into that
			// space.
			vecDir.X = v.X * worldView.M11 + v.Y * worldView.M21 + v.Z * worldView.M31;
			vecDir.Y = v.X * worldView.M12 + v.Y * worldView.M22 + v.Z * worldView.M32;
			vecDir.Z = v.X * worldView.M13 + v.Y * worldView.M23 + v.Z * worldView.M33;
			vecOrigin.X =  worldView.M41;
			vecOrigin.Y =  worldView.M42;
			vecOrigin.Z =  worldView.M43;

			// iconMesh is the shared template, so the test uses the model, not each icon's own
			// texture.
			if(iconMesh.Intersect(vecOrigin, vecDir))
			{
				value=false;
				break;
			}
		}
		return value;
	}
	/// <summary>
	/// 把鼠标的2d数据转化到3d中
	/// </summary>
	/// <param name="types">平移还是旋转时候分发相关的消息时用到的</param>
	private void LocationTo(int types)
	{
		//我们需要把鼠标的位置转成向量然后求交点（为什么2d变3d呢，因为window桌面上鼠标是2d的图像，在以下方法里）
		Microsoft.DirectX.Vector3 vecDir = new Microsoft.DirectX.Vector3 ();
		Microsoft.DirectX.Vector3 vecOrigin = new Microsoft.DirectX.Vector3 ();
		
		Microsoft.DirectX.Vector3 v;  
		// The pick plane is moved only to depth pageZ, not by pageX or pageY, so hit points are in
		// plane coordinates at page depth.
		this.screenMatrix = Microsoft.DirectX.Matrix.Translation(0.0f, 0.0f, this.pageZ);
		this.matProj = this.device.GetTransform(TransformType.Projection);
		Microsoft.DirectX.Matrix UserMatrix = this.view;
		Microsoft.DirectX.Matrix invUserMatrix = Microsoft.DirectX.Matrix.Invert(UserMatrix);
		// Uses the stored x and y rather than parameters, so callers must set them before calling.
		v.X = (((2.0F * x) / this.device.PresentationParameters.BackBufferWidth) - 1) / this.matProj.M11;
		v.Y = -(((2.0F * y) / this.device.PresentationParameters.BackBufferHeight) - 1) / this.matProj.M22;
		v.Z = 1;
		Microsoft.DirectX.Matrix wMatrix = Microsoft.DirectX.Matrix.Invert(screenMatrix);
		Microsoft.DirectX.Matrix worldView = Microsoft.DirectX.Matrix.Multiply(invUserMatrix, wMatrix);
		vecDir.X = v.X * worldView.M11 + v.Y * worldView.M21 + v.Z * worldView.M31;
		vecDir.Y = v.X * worldView.M12 + v.Y * worldView.M22 + v.Z *worldView.M32;
		vecDir.Z = v.X * worldView.M13 + v.Y * worldView.M23 + v.Z * worldView.M33;
		vecOrigin.X =  worldView.M41;
		vecOrigin.Y =  worldView.M42;
		vecOrigin.Z =  worldView.M43;
		
		
		Microsoft.DirectX.Direct3D.IntersectInformation iinfo = new Microsoft.DirectX.Direct3D.IntersectInformation();
		bool hit = false;
		// An Intersect that throws counts as a miss, and nothing is changed.
		try
		{
			hit = this.screenMesh.Intersect(vecOrigin, vecDir, out iinfo);
		}catch(Exception ex)
		{}
		if (hit)
		{
			Microsoft.DirectX.Vector3 vv = new Microsoft.DirectX.Vector3();
			//射线方向向量乘距离=源点到交点的向量，从而求得交点为：
		    Microsoft.DirectX.Vector3 v3;
		    // Dist is in units of the ray's own direction, so the hit point is origin + direction ×
		    // Dist.
		    vv = vecDir * iinfo.Dist + vecOrigin;
		    
			// Type 1 only records the anchor. Type 0 moves every selected icon by the change since
			// the anchor. Any other value, 3 from Messages, pans the page by that change. The
			// anchor then moves to the new hit, so a step is never applied twice. From anchor
			// (0,0) to hit (5,2), a selected icon moves 5 right and 2 up.
			if(types == 1)
			    oldMove = vv;		//oldMove后面主要用来辅助鼠标的动画效果
			else
			{
				if(types == 0)
				{
					int length = iconsSelects.Count;
					for (int i = 0; i < length; i++)
                    {
                        Icon3d icon = (Icon3d)iconsSelects[i];
                        v3 = vv - oldMove;				//拾取到了要操作的2d就本别移动2d和相关参数的变化
                        icon.point.X += v3.X;
                        icon.point.Y += v3.Y;
                    }
					oldMove = vv;
				}
				else
				{
                    v3 = vv - oldMove;
                    pageX += v3.X;
                    pageY += v3.Y;
                    oldMove = vv;
				}
			}
		}
	}
	/// <summary>
	/// 重设选择的图标
	/// </summary>
	public void ResIcon()
    {    
        // Opens one IconNewSet editor per selected icon, passing its image and link paths.
        // LoadBitmap runs before Show.
        int length = iconsSelects.Count;
        for (int i = 0; i < length; i++)
        {
            Icon3d icon = (Icon3d)iconsSelects[i];
            IconNewSet set = new IconNewSet(this, icon, icon.IconpathName, icon.linkName);
            set.LoadBitmap();
            set.Show();
         }
    }
	/// <summary>
	/// 粘贴桌面快捷方式
	/// </summary>
	public void pasteIcons()
    {
    		// FileDrop data is used first. Otherwise the Serializable string array that copyIcons
    		// writes is read. Pasting icons copied with copyIcons therefore copies their .lnk
    		// files to the desktop.
    		ArrayList linklist=new ArrayList();
        	IDataObject data = Clipboard.GetDataObject();
        	object dr = data.GetData(DataFormats.FileDrop);
        	
        System.IO.FileStream fs=null;
        int index=0;
        try
        {
	        if (dr != null){		//文件类型
		        string srcPath = null;
		        string fileName=null;
		        Array arr = (Array)dr;
		        int length = arr.Length;
		        for (int i = 0; i < length; i++)
		        {
		        	string alink=(string)arr.GetValue(i);
		            if (System.IO.File.Exists(alink))
		            {
		                int slash = alink.LastIndexOfAny(@"\/".ToCharArray());
		                if (slash > 0)
		                    fileName = alink.Substring(slash + 1);
		                // For C:\a\r.txt, fileName is r.txt, and the first candidate is r.txt on
		                // the current user's desktop.
		                srcPath = this.currentUserdesk + @"\" +fileName;
		                // Up to 50 "Copy_" prefixes are tried to avoid a name clash. After that
		                // the last name is overwritten, because Copy overwrites.
		                for (int j = 0; j < 50; j++)
		                {
		                    if (System.IO.File.Exists(srcPath))
		                    {
		                        fileName = "Copy_" + fileName;
		                        srcPath = this.currentUserdesk + @"\" + fileName;
		                    }
		                    else
		                    {
		                        break;
		                    }
		                }
		                    
		                System.IO.File.Copy(alink, srcPath, true);
		                System.IO.File.SetAttributes(srcPath, System.IO.FileAttributes.Normal);
		                // The link name is the copied name with its extension replaced, so
		                // Copy_r.txt gives Copy_r.lnk.
		                slash = srcPath.LastIndexOf(@"\");
		                index = srcPath.LastIndexOf(".");
		                if (slash > 0 && index > -1)
		                    fileName = srcPath.Substring(slash + 1, index - slash - 1) + ".lnk";
						//创建指向该文件的快捷方式
		                this.createLink(srcPath, this.userLinkPath + fileName);
		
		                Bitmap bmp=new Bitmap(iconSize, iconSize);
        				Graphics mGraphics = Graphics.FromImage(bmp); 
		                mGraphics.Clear(Color.Black);
						fs = new System.IO.FileStream(userIconPath + fileName + ".jpg", System.IO.FileMode.Create, System.IO.FileAccess.Write); 
		               	
						Icon icons = iconPath(srcPath);
						if(icons!=null)
						{
							mGraphics.DrawImage(icons.ToBitmap(), 0, 0, bmp.Width, bmp.Height);
							bmp.Save(fs,System.Drawing.Imaging.ImageFormat.Jpeg);
							// Only items whose icon was found are added as new 3D icons. The link
							// and file for the others still exist on disk.
							linklist.Add(userLinkPath + fileName);
						}
						fs.Close();
		            }
		            else if (System.IO.Directory.Exists(alink))//文件夹
		            {
		                #region Travalldir()
		                int slash = alink.LastIndexOfAny(@"\/".ToCharArray());
		                if (slash > -1)
		                {
		                    // The "Copy_" prefix goes before the folder's own name.
		                    fileName = alink.Substring(slash + 1);
		                    srcPath = currentUserdesk + @"\" + fileName;
	                        for (int d = 0; d < 50; d++)
	                        {
	                            if (System.IO.Directory.Exists(srcPath)){
	                                fileName = "Copy_" + fileName;
	                                srcPath = currentUserdesk + @"\" + fileName;
	                            }else
	                            {
	                                break;
	                            }
	                        }
	                        // po = alink.Length + 1 cuts the source folder and its separator off
	                        // each path. For alink C:\a\f, C:\a\f\s\x.txt becomes s\x.txt under
	                        // the new folder.
	                        System.IO.Directory.CreateDirectory(srcPath);
	
							// Contents go under the new folder, renamed or not.
							copyto(alink, srcPath + @"\", alink.Length + 1);
	                        slash = srcPath.LastIndexOf(@"\");
	                        // The folder link is named after the copied folder, for example
	                        // Copy_f.lnk.
	                        if (slash > 0)
	                            fileName = srcPath.Substring(slash + 1) + ".lnk";
	                        //创建指向该文件的快捷方式
	                        this.createLink(srcPath, this.userLinkPath + fileName);
	
	                        Bitmap bmp=new Bitmap(iconSize, iconSize);
	        				Graphics mGraphics = Graphics.FromImage(bmp); 
	                        mGraphics.Clear(Color.Black);
							fs = new System.IO.FileStream(userIconPath + fileName + ".jpg", System.IO.FileMode.Create, System.IO.FileAccess.Write); 
	               	
							Icon icons = iconPath(srcPath);
							if(icons!=null)
							{
								mGraphics.DrawImage(icons.ToBitmap(), 0, 0, bmp.Width, bmp.Height);
								bmp.Save(fs,System.Drawing.Imaging.ImageFormat.Jpeg);
								linklist.Add(userLinkPath + fileName);
							}
							fs.Close();
		                }
		                #endregion
		            }
		        }
	        }else{//逐个字符类型
	        	// This branch repeats the FileDrop steps for each path in the string array.
	        	dr = data.GetData(DataFormats.Serializable);
	        	if(dr!=null)
	        	{
			        string srcPath = null;
			        string fileName=null;
	        		string[] arr =(string[])dr;
	        		int length = arr.Length;
			        for (int i = 0; i < length; i++)
			        {
			        	string alink=(string)arr.GetValue(i);
			            if (System.IO.File.Exists(alink))
			            {
			                int slash = alink.LastIndexOfAny(@"\/".ToCharArray());
			                if (slash > 0)
			                    fileName = alink.Substring(slash + 1);
			                srcPath = this.currentUserdesk + @"\" +fileName;
		                    for (int j = 0; j < 50; j++)
		                    {
		                        if (System.IO.File.Exists(srcPath))
		                        {
		                            fileName = "Copy_" + fileName;
		                            srcPath = this.currentUserdesk + @"\" + fileName;
		                        }
		                        else
		                        {
		                            break;
		                        }
		                    }
			                System.IO.File.Copy(alink, srcPath, true);
			                System.IO.File.SetAttributes(srcPath, System.IO.FileAttributes.Normal);
			                slash = srcPath.LastIndexOf(@"\");
			                index = srcPath.LastIndexOf(".");
			                if (slash > 0 && index > -1)
			                    fileName = srcPath.Substring(slash + 1, index - slash - 1) + ".lnk";
			
			                this.createLink(srcPath, this.userLinkPath + fileName);
			
			                Bitmap bmp=new Bitmap(iconSize, iconSize);
	        				Graphics mGraphics = Graphics.FromImage(bmp); 
			                mGraphics.Clear(Color.Black);
							fs = new System.IO.FileStream(userIconPath + fileName + ".jpg", System.IO.FileMode.Create, System.IO.FileAccess.Write); 
			               	
							Icon icons = iconPath(srcPath);
							if(icons!=null)
							{
								mGraphics.DrawImage(icons.ToBitmap(), 0, 0, bmp.Width, bmp.Height);
								bmp.Save(fs,System.Drawing.Imaging.ImageFormat.Jpeg);
								linklist.Add(userLinkPath + fileName);
							}
							fs.Close();
			            }
			            else if (System.IO.Directory.Exists(alink))//文件夹
			            {
			                #region Travalldir()
			                int slash = alink.LastIndexOfAny(@"\/".ToCharArray());
			                if (slash > -1)
			                {
			                    fileName = alink.Substring(slash + 1);
			                    srcPath = currentUserdesk + @"\" + fileName;
		                        for (int d = 0; d < 50; d++)
		                        {
		                            if (System.IO.Directory.Exists(srcPath)){
		                                fileName = "Copy_" + fileName;
		                                srcPath = currentUserdesk + @"\" + fileName;
		                            }else
		                            {
		                                break;
		                            }
		                        }
		                        System.IO.Directory.CreateDirectory(srcPath);
		
								copyto(alink, srcPath + @"\", alink.Length + 1);
		                        slash = srcPath.LastIndexOf(@"\");
		                        if (slash > 0)
		                            fileName = srcPath.Substring(slash + 1) + ".lnk";
		                        //创建指向该文件的快捷方式
		                        this.createLink(srcPath, this.userLinkPath + fileName);
		
		                        Bitmap bmp=new Bitmap(iconSize, iconSize);
		        				Graphics mGraphics = Graphics.FromImage(bmp); 
		                        mGraphics.Clear(Color.Black);
								fs = new System.IO.FileStream(userIconPath + fileName + ".jpg", System.IO.FileMode.Create, System.IO.FileAccess.Write); 
		               	
								Icon icons = iconPath(srcPath);
								if(icons!=null)
								{
									mGraphics.DrawImage(icons.ToBitmap(), 0, 0, bmp.Width, bmp.Height);
									bmp.Save(fs,System.Drawing.Imaging.ImageFormat.Jpeg);
									linklist.Add(userLinkPath + fileName);
								}
								fs.Close();
			                }
			                #endregion
			            }
			        }
	        	}
	        }
	        // An exception at any point ends the paste. Files and links made so far stay on disk,
	        // but no 3D icons are added for that paste.
	        int lenth1=linklist.Count;
	       	if(lenth1>0)
	        {
	        	// The grid is grown with 20 spare slots, so later pastes and new folders seldom
	        	// trigger a rebuild.
	        	if (iconList.Count + lenth1 >= ScreenPoint.Count)
                    countPoint(iconList.Count + lenth1 + 20);
				Microsoft.DirectX.Direct3D.Font font = new Microsoft.DirectX.Direct3D.Font(device,mat.Font);
	        	for (int i = 0; i < lenth1; i++)
                {
	                Icon3d icon1 = new Icon3d(this);
	                icon1.loadTexture((string)linklist[i], userIconPath);
	                // Each new icon takes the slot at the current iconList count, which rises by
	                // one with each Add, so pasted icons fill consecutive slots.
	                icon1.point = (Microsoft.DirectX.Vector3)ScreenPoint[iconList.Count];
                    iconList.Add(icon1);
                }
				font.Dispose();
	        }
	   	}catch(Exception ex)
        {}
    }
	/// <summary>
	/// Recreates the tree under path1 inside desk. Each path is cut at po characters, so po must be
	/// where the relative part starts in every path below path1. Existing files are overwritten.
	/// </summary>
	private void copyto(string path1, string desk, int po)
	{
		//先复制子文件夹
		string[] allfile = System.IO.Directory.GetDirectories(path1);
		string path = null;
		if (allfile.Length > 0)
		{
			for (int i = 0; i < allfile.Length; i++){
				//子文件夹的绝对路径
				path = desk + allfile[i].Substring(po);
				
				System.IO.Directory.CreateDirectory(path);
				//对子文件夹的递归
				copyto(allfile[i], desk, po);
			}
		}
		allfile = System.IO.Directory.GetFiles(path1);
		if (allfile.Length > 0)
		{
			for (int i = 0; i < allfile.Length; i++)
			{
				//绝对路径转换为相对路径
				path = desk + allfile[i].Substring(po);
				
				System.IO.File.Copy(allfile[i], path, true);
			}
		}
	}
	/// <summary>
	/// 拷贝图标
	/// </summary>
	public void copyIcons()
    {
		// Only the .lnk paths of the selected icons go on the clipboard, under the Serializable
		// format that pasteIcons reads back.
		System.Windows.Forms.DataObject dataObject = new System.Windows.Forms.DataObject();
		
        int length = iconsSelects.Count;
        string[] files=new string[length];
        for (int i = 0; i < length; i++)
        {
            Icon3d icon = (Icon3d)iconsSelects[i];
			files[i]=icon.linkName;
        }
        //设计拷贝
		dataObject.SetData(DataFormats.Serializable, true, files); 
		Clipboard.SetDataObject(dataObject);
    }
	/// <summary>
	/// 删除当前选择的桌面图标
	/// </summary>
	public void delIcon()
	{
		//删除图标从该桌面的图标列表中和相关位置信息重构一下
		int length=iconList.Count;
		// iconList is split by Selected into kept and removed, so the survivors close up in
		// lineIcon before any file is deleted.
		ArrayList kept=new ArrayList(length);
		ArrayList removed=new ArrayList(length);
		for (int i = 0; i < length; i++)
		{
			Icon3d icon = (Icon3d)iconList[i];
			if (!icon.Selected)
				kept.Add(icon);
			else
				removed.Add(icon);
		}
		iconList = kept;
		//更新位置
		lineIcon();
		//删除对应关系
		length = removed.Count;
		for (int i = 0; i < length; i++)
		{
			Icon3d icon = (Icon3d)removed[i];
			string link = null;
			// The try is per icon, so a failure stops only that icon's deletes.
			try
			{
				// The target itself is deleted only when its path contains one of the two desktop
				// folders. After that the icon's .lnk and its cached image are deleted too.
				link = getLink(icon.linkName,false);//得到快捷方式文件真实名称
				if (System.IO.File.Exists(link))
				{
					if(link.IndexOf(this.allUserWindowdesk)>-1||link.IndexOf(this.currentUserdesk)>-1){
						System.IO.File.SetAttributes(link, System.IO.FileAttributes.Normal);
						System.IO.File.Delete(link);
					}
				}
				else if (System.IO.Directory.Exists(link))
					if(link.IndexOf(this.allUserWindowdesk)>-1||link.IndexOf(this.currentUserdesk)>-1){
						System.IO.File.SetAttributes(link, System.IO.FileAttributes.Normal);
						System.IO.Directory.Delete(link,true);
					}
				string fil = icon.linkName;
				if (System.IO.File.Exists(fil))
				{
					System.IO.File.SetAttributes(fil, System.IO.FileAttributes.Normal);
					System.IO.File.Delete(fil);
				}
				string icons = icon.IconpathName;
				if (System.IO.File.Exists(icons))
				{
					System.IO.File.SetAttributes(icons, System.IO.FileAttributes.Normal);
					System.IO.File.Delete(icons);
				}
			}
			catch (Exception ex){}
		}
	}
	/// <summary>
	/// 显示icon属性
	/// </summary>
	public void Propers()
    {
        // Builds a FileProper for each selected icon that is still Selected, filled from the
        // link's target. Each icon has its own try, so a failure skips only that icon.
        int length = iconsSelects.Count;
        for (int i = 0; i < length; i++)
        {
            Icon3d icon = (Icon3d)iconsSelects[i];
            if (icon.Selected)
            {
            	try{
		            string link=this.getLink(icon.linkName,false);
		            FileProper per=new FileProper(this,link);
		            
					int index=link.LastIndexOfAny(@"\/".ToCharArray());
					if (index > -1)
					{ 
						string fileName = link.Substring(index+1);
						per.textBox1.Text=fileName;
					}	 
					// For a file, the size is shown in bytes and the type description comes from
					// the registry: the extension key names a ProgID whose default value is the
					// description. Anything else is treated as a folder and shows file and folder
					// counts.
					if (System.IO.File.Exists(link))
					{
						System.IO.FileInfo fi = new System.IO.FileInfo(link);
						long length1=fi.Length;
						per.textBox4.Text=length1.ToString()+"   字节";
						index = link.LastIndexOf(".");
						if (index > -1)
						{ 
							string lin = link.Substring(index);
							//获得表示文件类型的序列
							Microsoft.Win32.RegistryKey pFileRoot=Microsoft.Win32.Registry.ClassesRoot;
							Microsoft.Win32.RegistryKey pTypeReg=pFileRoot.OpenSubKey(lin);
							string as1=(string)pTypeReg.GetValue("");
							//抽取表示文件类型描述的序列
							Microsoft.Win32.RegistryKey pToDoReg=pFileRoot.OpenSubKey(as1);
							as1=(string)pToDoReg.GetValue("");
							per.textBox2.Text=as1;
						}
					}else{
						per.textBox2.Text="文件夹";
						int length2 = System.IO.Directory.GetFiles(link).Length;
						int length3 = System.IO.Directory.GetDirectories(link).Length;
						per.textBox4.Text = length2.ToString()+"   个文件；   "+length3.ToString()+"  个文件夹";
					}
					per.textBox3.Text=link;
					DateTime creatTime=System.IO.File.GetCreationTime(link);
					per.textBox5.Text=creatTime.ToString();
					creatTime=System.IO.File.GetLastWriteTime(link);
					per.textBox6.Text=creatTime.ToString();
					creatTime=System.IO.File.GetLastAccessTime(link);
					// The last-access time keeps only its date part.
					creatTime=creatTime.Date;
					per.textBox7.Text=creatTime.ToString();
					if((System.IO.File.GetAttributes(link)&System.IO.FileAttributes.ReadOnly)!=0)
						per.checkBox1.Checked=true;
					if((System.IO.File.GetAttributes(link)&System.IO.FileAttributes.Hidden)!=0)
						per.checkBox2.Checked=true;
					// Normal is ticked only when the attributes are exactly Normal, not merely
					// free of the two flags above.
					if(System.IO.File.GetAttributes(link)==System.IO.FileAttributes.Normal)
						per.checkBox3.Checked=true;
					per.Show();
            	}catch(Exception ex)
            	{}
            }
        }
    }
	/// <summary>
	/// 重新设置属性
	/// </summary>
	/// <param name="per"></param>
	/// <param name="path"></param>
	public void PorperResult(FileProper per,string path){
   			// Only the first ticked box applies, in the order ReadOnly, Hidden, Normal, and it
   			// replaces all attributes rather than adding one. With ReadOnly and Hidden both
   			// ticked, the file becomes read-only only. With none ticked, nothing changes.
   			if(per.checkBox1.Checked)
					System.IO.File.SetAttributes(path, System.IO.FileAttributes.ReadOnly);
				else if(per.checkBox2.Checked)
					System.IO.File.SetAttributes(path, System.IO.FileAttributes.Hidden);
				else if(per.checkBox3.Checked)
					System.IO.File.SetAttributes(path, System.IO.FileAttributes.Normal);
			per.Close();
    }
	/// <summary>
	/// 创建文件夹（桌面上）
	/// </summary>
	public void CreateDir()
    {
		string dirPath = null;
		bool flag = false;
		string dirName=null;
		// Tries the base name followed by 0 to 199 and takes the first that no folder on the
		// current desktop uses. If all 200 exist, the failure box is shown.
		for (int i = 0; i < 200; i++)
		{
			//创建一个新的名字，若已经存在就创建一下个名字为止防止创建名字重复
			dirName="新文件夹" + i.ToString();
			dirPath =this.currentUserdesk+ @"\" + dirName;
			if (!System.IO.Directory.Exists(dirPath))
			{
				flag = true;
				break;
			}
		}
		//创建成功与否的结果，在界面要有所反应
		if (flag)
		{
			System.IO.Directory.CreateDirectory(dirPath);
			string fileName = this.userLinkPath + dirName + ".lnk";
        	createLink(dirPath, fileName);
        	
			Bitmap bmp=new Bitmap(32, 32);
			System.Drawing.Graphics mGraphics = System.Drawing.Graphics.FromImage(bmp); 
			mGraphics.Clear(System.Drawing.Color.Black);
			string fileNames=System.IO.Path.GetFileName(fileName);
			string path = userIconPath + fileNames + ".jpg";
			System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write); //创建图片文件流
			// iconPath gets the new link itself, which resolves to the folder and so takes the
			// Directory icon.
			System.Drawing.Icon icons = iconPath(fileName);  //将快捷方式关联文件的图标保存的用户图标目录的相关文件夹下
			try{
			if (icons != null){
				mGraphics.DrawImage(icons.ToBitmap(), 0, 0, bmp.Width, bmp.Height);
				bmp.Save(fs, System.Drawing.Imaging.ImageFormat.Jpeg);
			}
			fs.Close();
			}catch(Exception ex)
			{if (fs != null)fs.Close();}
			//立刻看见刚创建的图片
			try{
			Icon3d icon3d = new Icon3d(this);
			// The icon is added only when loadTexture reports success.
			if (icon3d.loadTexture(fileName, userIconPath))
			{
			    // Takes the next free grid slot, and rebuilds the grid when every slot is used.
			    if (this.ScreenPoint.Count > iconList.Count)
                    icon3d.point = (Vector3)this.ScreenPoint[this.iconList.Count];
                else
                {
                    this.countPoint(this.iconList.Count + 1);
                    icon3d.point = (Vector3)this.ScreenPoint[this.iconList.Count];
                }
				iconList.Add(icon3d);
			}}catch(Exception ex)
			{}
			
		}else{
		   MessageBox.Show("    创建失败！ ", "    创建失败   ");
		}
		
    }
	/// <summary>
	/// 把桌面上的快捷方式图像化
	/// </summary>
	private void moveLink()
	{
		// Mirrors the shared desktop, then the current user's desktop, into userLinkPath. Visible
		// folders and non-link files get a new link, and visible .lnk files are copied as they
		// are. Each desktop has its own try, so a failure in one still lets the other run.
		int Alldir = 0;//得到当前登录用户桌面的图标数量
		string lablePath=null;
		string[] tempdesk;
		string[] tempdeskfile;
		
		//复制列表
		try
		{
			//捕捉所有一用户桌面的快捷方式形式的路径并转换成相同的快捷方式路径实体保存（类似于镜面）
			tempdesk=System.IO.Directory.GetDirectories(allUserWindowdesk);
			tempdeskfile=System.IO.Directory.GetFiles(allUserWindowdesk);
			Alldir=tempdesk.Length;

			int index=0;
			for (int i = 0; i < Alldir; i++)
			{
				if((System.IO.File.GetAttributes(tempdesk[i])&System.IO.FileAttributes.Hidden)==0)
				{
					index=tempdesk[i].LastIndexOfAny(@"\/".ToCharArray());
					if (index > -1)
					{
						//快捷方式放置的位置
						lablePath = userLinkPath + tempdesk[i].Substring(index+1);
	                    createLink(tempdesk[i], lablePath);
					}
				}
			}
			Alldir=tempdeskfile.Length;
			int index1=0;
			for (int i = 0; i < Alldir; i++)
			{
				if((System.IO.File.GetAttributes(tempdeskfile[i])&System.IO.FileAttributes.Hidden)==0)
				{
					if(tempdeskfile[i].EndsWith(".lnk")){
	                	// The source link is cleared to Normal before copying, which changes the
	                	// attributes on the real desktop.
	                	System.IO.File.SetAttributes(tempdeskfile[i], System.IO.FileAttributes.Normal);
						lablePath = userLinkPath + System.IO.Path.GetFileName(tempdeskfile[i]);
						System.IO.File.Copy(tempdeskfile[i], lablePath, true);
	                }else{
	                	lablePath = userLinkPath + System.IO.Path.GetFileName(tempdeskfile[i]);
						// The extension is swapped for .lnk, so report.doc gets the link
						// report.lnk.
						index1 = lablePath.LastIndexOf(".");
						if (index1 > -1)
							lablePath = lablePath.Substring(0, index1) + ".lnk";
	                    createLink(tempdeskfile[i], lablePath);
	                }
				}
			}
			
		}catch(Exception ex){}
		try
		{
			// The current user's desktop is processed second, so a copied .lnk with the same name
			// replaces the one copied from the shared desktop.
			tempdesk=System.IO.Directory.GetDirectories(currentUserdesk);
			tempdeskfile=System.IO.Directory.GetFiles(currentUserdesk);
			Alldir=tempdesk.Length;
			int index=0;
			for (int i = 0; i < Alldir; i++)
			{
				if((System.IO.File.GetAttributes(tempdesk[i])&System.IO.FileAttributes.Hidden)==0)
				{
					index=tempdesk[i].LastIndexOfAny(@"\/".ToCharArray());
					if (index > -1)
					{
						//快捷方式放置的位置
						lablePath = userLinkPath + tempdesk[i].Substring(index+1);
	                    createLink(tempdesk[i], lablePath);
					}
				}
			}
			Alldir=tempdeskfile.Length;
			int index1=0;
			for (int i = 0; i < Alldir; i++)
			{
				if((System.IO.File.GetAttributes(tempdeskfile[i])&System.IO.FileAttributes.Hidden)==0)
				{
					if(tempdeskfile[i].EndsWith(".lnk")){
	                	System.IO.File.SetAttributes(tempdeskfile[i], System.IO.FileAttributes.Normal);
						lablePath = userLinkPath + System.IO.Path.GetFileName(tempdeskfile[i]);
						System.IO.File.Copy(tempdeskfile[i], lablePath, true);
	                }else{
	                	lablePath = userLinkPath + System.IO.Path.GetFileName(tempdeskfile[i]);
						index1 = lablePath.LastIndexOf(".");
						if (index1 > -1)
							lablePath = lablePath.Substring(0, index1) + ".lnk";
	                    createLink(tempdeskfile[i], lablePath);
	                }
				}
			}
		}
		catch(Exception ex){
			}

		#region 复制我的文档
			/*2.复制我的文档*/
		try
		{
			// My Documents gets a fixed link name. myDocument stays null until set3dIcons reads
			// the registry, and then no link is made.
			if(myDocument!=null){
			lablePath = userLinkPath + @"我的文档.lnk";
			createLink(this.myDocument, lablePath);
			}
		}
		catch (Exception ex)
		{}
		#endregion
		
		/*3.复制指定文档*/
		string deskLink=desktopDir + @"\screen\sysLink";
		// This call is outside any try, so a missing screen\sysLink folder throws to the caller.
		string[] f=System.IO.Directory.GetFiles(deskLink);
		for(int i=0;i<f.Length;i++)
		{
			// .lmk files in sysLink are copied as .lnk without overwriting, so an existing user
			// link of the same name is kept.
			if(f[i].EndsWith(".lmk"))
			{
				string a=System.IO.Path.GetFileName(f[i]);
				int b=a.LastIndexOf(".");
				if(b>-1){
					a=a.Substring(0,b);
					a+=".lnk";
					try
					{
		                System.IO.File.Copy(f[i], this.userLinkPath + a, false);
		                System.IO.File.SetAttributes(this.userLinkPath + a, System.IO.FileAttributes.Normal);
					}catch(Exception ex){}
				}
			}
		}
		
	}
	/// <summary>
	/// 更新当前用户的桌面的目录树结构
	/// </summary>
	/// <param name="desk">用户名的绝对路径</param>
	private void createDesksysFile(string desk)
    {
        //创建文件夹
       	System.IO.Directory.CreateDirectory(desk);
    	// Both callers pass userPath. CreateDirectory does nothing for folders that already exist,
    	// so repeated calls are harmless.
    	System.IO.Directory.CreateDirectory(this.userLinkPath);
        System.IO.Directory.CreateDirectory(this.userIconPath);
    }
	/// <summary>
	/// 启动当前选择图标的绑定的应用程序或文件（从第一发现开始）
	/// </summary>
	public void setRuns()
	{
		// Starts each selected icon's .lnk path with Process.Start. Each start has its own try, so
		// one failure does not stop the rest.
		int length = iconsSelects.Count;
		for (int i = 0; i < length; i++)//获得所有当前选择的图标的名字，原始的
		{
			Icon3d icon = (Icon3d)iconsSelects[i];
			string linkName = icon.linkName;//要执行脚本的名称.快捷方式lnk名字
			if (linkName != null)
			{
				try
				{
					System.Diagnostics.Process process = new System.Diagnostics.Process();
					process.StartInfo.FileName=linkName;
					process.Start();
				}
				catch (Exception ex)
				{}
			}
		}
	}
	
	/// <summary>
	/// 定时器
	/// </summary>
	public void TimeGo(){
		// One TimerForm is made on first use and reused afterwards. Each call shows it and brings
		// it to the front.
		if(tim==null){
			tim = new TimerForm(this);
			tim.Show();
			tim.BringToFront();
		}else
		{
			tim.Show();
			tim.BringToFront();
		}
	}
	/// <summary>
	/// 当前设置保存
	/// </summary>
	internal void saveSets()
	{
		// FileMode.Create truncates the old file, so a write that fails partway leaves a short
		// file. setup then reads it only up to the failure.
		string sets=desktopDir + @"\sets.data";
		System.IO.FileStream fs=null;
		System.IO.BinaryWriter writer=null;
		try{
			fs=new System.IO.FileStream(sets, System.IO.FileMode.Create, System.IO.FileAccess.Write);
			writer=new System.IO.BinaryWriter(fs);
			writer.Write("桌面文件");
			writer.Write(fontColor.ToArgb());
			writer.Write(Zable);
			writer.Write(pageX);
			writer.Write(pageY);
			writer.Write(pageZ);
			writer.Write(showIconText);
			writer.Write(iconMoveY);
			writer.Write(iconMoveX);
			writer.Close();
			fs.Close();
		}catch(Exception ex)
		{
			if(writer!=null) writer.Close();
			if(fs!=null) fs.Close();
		}
	}
	/// <summary>
	/// fontColor, showIconText, iconMoveY and iconMoveX are saved by saveSets and loaded by setup.
	/// elapsedTime is advanced by FrameMove.
	/// </summary>
	internal System.Drawing.Color fontColor;
	internal bool showIconText;
	internal bool iconMoveY,iconMoveX;
	internal float elapsedTime;
    /// <summary>
    /// 退出桌面程序
    /// </summary>
	public void exiting(string word)
    {
        // Hides and disposes the tray icon, shows the container form, saves settings, then starts
        // ExitDesktopWorld.exe with word as its arguments.
        if (this.notifyIcon1 != null)
        {
            this.notifyIcon1.Visible = false;
            this.notifyIcon1.Dispose();
        }
        if (this.cont != null)
            this.cont.Show();
		//保存当前设置下次启动软件加载使用
		saveSets();
		
		try
		{
			string exitProgram=Application.StartupPath + @"\desktop3d\ExitDesktopWorld.exe";
			System.Diagnostics.Process process = new System.Diagnostics.Process();
			process.StartInfo.FileName=exitProgram;
			process.StartInfo.Arguments=word;
			process.Start();
		}
		catch (Exception ex)
		{}
        // Application.Exit runs even when the helper fails to start, because that failure is
        // swallowed above.
        Application.Exit();
    }
	#endregion

}
