/*
 * Wraps a scene plug-in. Hatch reads a file holding a type tag, a version number, a marker
 * character and a length-prefixed assembly image, and loads that assembly. getMatters then creates
 * its Matters.Matter type, caches the needed methods through setPropers and calls CreateSample
 * with the device, sound device, presentation parameters and file name. After that, each public
 * forwarding method packs its arguments into an object array and invokes the cached method on that
 * one instance. A Robot also keeps a list of child robots that can be looked up by RobotName.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;


namespace Melvomex.MatterWorld.Windows
{

    public class Robot
    {
        /// <summary>
        /// Child robots added by AddRobot; starts with capacity 2 and grows as needed.
        /// </summary>
        public System.Collections.ArrayList robots;
        GraphicsClass world;
        Device device;
        Microsoft.DirectX.DirectSound.Device audioDev;
        PresentParameters presentParams;

        public string robotFileName;
        Mesh border;
        /// <summary>
        /// Instance of the loaded Matters.Matter type; every cached MethodInfo is invoked on it.
        /// </summary>
        object instance;

        //restore
        System.Reflection.MethodInfo methodRestore;
        //FrameMove
        System.Reflection.MethodInfo methodFrameMove;
        //Camer
        System.Reflection.MethodInfo camerMove;
        //Render
        System.Reflection.MethodInfo methodRender;

        System.Reflection.MethodInfo methodGetpov;

        System.Reflection.MethodInfo ProperType;

        System.Reflection.MethodInfo ProperType2;

        System.Reflection.MethodInfo cameraMessages;

        System.Reflection.MethodInfo views;

        System.Reflection.MethodInfo showBorder;

        System.Reflection.MethodInfo pick;

        public string RobotName;

        /// <summary>
        /// Highest file version Hatch accepts; getMatters replaces it before loading.
        /// </summary>
        int version = 1;
        public Robot(GraphicsClass world, Device device, Microsoft.DirectX.DirectSound.Device audioDev, PresentParameters presentParams)
        {
            robots = new System.Collections.ArrayList(2);
            this.world = world;
            this.device = device;
            this.audioDev = audioDev;
            this.presentParams = presentParams;

        }

        public void AddRobot(Robot rob)
        {
            robots.Add(rob);
        }

        /// <summary>
        /// Linear search that returns the first child whose RobotName equals name, or null when
        /// none matches.
        /// </summary>
        public Robot SubRobot(string name)
        {
            Robot target = null;
            int c = robots.Count;
            for (int i = 0; i < c; i++)
            {
                Robot r = (Robot)robots[i];
                if (r.RobotName == name)
                {
                    target = r;
                    break;
                }
            }
            return target;
        }

        /// <summary>
        /// Returns null when the file is missing, the tag is neither world nor matter, the file's
        /// version is higher than version, the marker differs, or a read or load throws.
        /// </summary>
        System.Reflection.Assembly Hatch(string FileName)
        {
            System.Reflection.Assembly m = null;
            string worldType = "world";
            string matterType = "matter";
            if (System.IO.File.Exists(FileName))
            {

                this.robotFileName = FileName;
                System.IO.FileStream fs = new System.IO.FileStream(FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                System.IO.BinaryReader br = new System.IO.BinaryReader(fs);
                // Layout read here: a BinaryReader length-prefixed string, then an Int32 version,
                // a Char marker, an Int32 length and the assembly bytes.
                string typeName = (string)br.ReadString();
                if (typeName == worldType)
                {
                    try
                    {
                        int verInt = (int)br.ReadInt32();
                        // Example: with version 1, a file recording 1 loads, while one recording 2
                        // is skipped and m stays null.
                        if (version >= verInt)
                        {
                            char firstRead = (char)br.ReadChar();
                            if (firstRead == (char)30721)
                            {
                                int length = br.ReadInt32();
                                byte[] data = new byte[length];
                                br.Read(data, 0, length);
                                m = System.Reflection.Assembly.Load(data);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (typeName == matterType)
                {
                    try
                    {
                        int verInt = (int)br.ReadInt32();
                        if (version >= verInt)
                        {
                            char firstRead = (char)br.ReadChar();
                            if (firstRead == (char)30721)
                            {
                                int length = br.ReadInt32();
                                byte[] data = new byte[length];
                                br.Read(data, 0, length);
                                m = System.Reflection.Assembly.Load(data);
                            }
                        }
                    }
                    catch (Exception) { }
                }
                // Closing the reader also closes the underlying FileStream.
                br.Close();
            }
            return m;
        }


        /// <param name="path">文件路径</param>
        /// <param name="ver">版本</param>
        public bool getMatters(string path, int ver)
        {
            bool ok = true;
            robotFileName = path;
            // version is set before Hatch so the file's version is checked against ver.
            version = ver;
            System.Reflection.Assembly m = Hatch(path);
            if (m != null)
            {
                Type matters = m.GetType("Matters.Matter");
                System.Reflection.MethodInfo CreateSample = matters.GetMethod("CreateSample");
                instance = Activator.CreateInstance(matters);//设置实例
                // Method lookup must come before RightMenu below, which invokes the cached
                // setProperType method.
                setPropers(matters);

                object[] args = new object[5];
                args[0] = device;
                args[1] = audioDev;
                args[2] = presentParams;
                args[3] = robotFileName;
                args[4] = "OOOOOOOO00000";
                // The last argument ends with one character whose code is version; for version 2
                // that is the character with code 2.
                string ac = new string((char)version, 1);
                args[4] = "OOOOOOOO00000" + ac;

                // Calls setProperType with an empty string before the scene is created.
                RightMenu("");



                // A false result from CreateSample shows a message box and makes getMatters return
                // false; a null assembly also returns false, without a message.
                if (!(bool)CreateSample.Invoke(instance, args))
                {
                    System.Windows.Forms.MessageBox.Show(" 可能您还未注册。如果您已经注册， 那就是安装的《三维桌面世界》版本太旧，建议升级！", "  场景格式不符！");
                    ok = false;
                }
            }
            else ok = false;


            return ok;
        }
        public void setPropers(Type mattersType)
        {
            // GetMethod finds public methods only; a name the plug-in lacks leaves its field null.
            methodRestore = mattersType.GetMethod("RestoreDeviceObject");
            methodFrameMove = mattersType.GetMethod("FrameMoves");
            string s = methodFrameMove.Name;
            methodRender = mattersType.GetMethod("Render");
            methodGetpov = mattersType.GetMethod("GetPov");
            ProperType = mattersType.GetMethod("setProperType");
            ProperType2 = mattersType.GetMethod("getProperType");
            cameraMessages = mattersType.GetMethod("CameraMessages");
            camerMove = mattersType.GetMethod("CamerMove");
            views = mattersType.GetMethod("setView");
            pick = mattersType.GetMethod("Pick");
            showBorder = mattersType.GetMethod("showBorder");
        }

        public void RestoreDeviceObject()
        {
            // The returned object is cast to Mesh and kept in border.
            border = (Microsoft.DirectX.Direct3D.Mesh)methodRestore.Invoke(instance, null);
        }
        public void FrameMove(float appTime, float elapsedTime, float x, float y)
        {
            // Argument order must match the plug-in's FrameMoves parameters: appTime, elapsedTime,
            // x, y, each boxed as float.
            object[] args = new object[4];
            args[0] = appTime;
            args[1] = elapsedTime;
            args[2] = x;
            args[3] = y;
            methodFrameMove.Invoke(instance, args);
        }
        public void CamerMove(float elapsedTime, float x, float y)
        {
            object[] args = new object[3];
            args[0] = elapsedTime;
            args[1] = x;
            args[2] = y;
            camerMove.Invoke(instance, args);
        }
        public void setView()
        {

            views.Invoke(instance, null);
        }
        public void Render()
        {
            methodRender.Invoke(instance, null);
        }

        /// <summary>
        /// The result is unboxed to Vector3, so the plug-in's GetPov must return that type.
        /// </summary>
        public Vector3 GetPov(int index, Vector3 to, bool canto)
        {
            object[] m = new object[3];
            m[0] = index;
            m[1] = to;
            m[2] = canto;

            return (Vector3)methodGetpov.Invoke(instance, m);
        }
        public void RightMenu(string types)
        {
            object[] p = new object[1];
            p[0] = types;
            ProperType.Invoke(instance, p);
        }

        /// <summary>
        /// Reads the values back through getProperType and casts the result to string[].
        /// </summary>
        public string[] getRithtMenu()
        {
            return (string[])ProperType2.Invoke(instance, null);
        }
        /// <summary>
        /// Forwards the raw window-message values plus x and y to CameraMessages in this order.
        /// </summary>
        public void CameraMessages(int hWnd, int uMsg, int wParam, int lParam, int x, int y)
        {
            object[] a = new object[6];
            a[0] = hWnd;
            a[1] = uMsg;
            a[2] = wParam;
            a[3] = lParam;
            a[4] = x;
            a[5] = y;
            cameraMessages.Invoke(instance, a);
        }

        /// <summary>
        /// Passes the mouse button and the two points (mx, my) and (mx2, my2) to Pick and returns
        /// its string array.
        /// </summary>
        public string[] select(System.Windows.Forms.MouseButtons bu,int mx, int my, int mx2, int my2)
        {
            object[] a = new object[5];
            a[0] = bu;
            a[1] = mx;
            a[2] = my;
            a[3] = mx2;
            a[4] = my2;
            return (string[])pick.Invoke(instance, a);
        }
        /// <summary>
        /// Forwards sh to the plug-in's showBorder method.
        /// </summary>
        public void ShowBorder(bool sh) { 
            object[]h=new object[1];
            h[0] = sh;
            showBorder.Invoke(instance, h);
        }
    }
}
