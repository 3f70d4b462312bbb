/*
 * Plays a timed image slideshow in a borderless, topmost window placed over one display region. A
 * coordinator drives it through the viewer interface, mostly from other threads, and each method
 * moves its work onto the UI thread with Invoke. The expected order is: Init; showing the form,
 * which registers with the coordinator under the process ID; InitViewer to apply the region
 * settings; LoadEntry to filter, sort and fit the images; StartPlayBack to make the window
 * visible; then repeated PlayDone polls that advance the images on schedule. Images are shown
 * either by two docked PictureBoxes that take turns, or by a layered window drawn directly from a
 * 32-bit ARGB bitmap.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ImagePlugin;
using LORSADEX.Definitions;
using LORSADEX.Plugins;
using System.Xml;

namespace ImageViewer
{
    public class ImageViewer2 : Form, IViewer
    {
        /// <summary>
        /// Expects args[3] to be a width and height joined by "x", so "1920x1080" gives 1920 by
        /// 1080. Any failure, such as fewer than four arguments or a non-numeric part, falls back
        /// to 15360 by 8640.
        /// </summary>
        public ImageViewer2(String[] args)
        {
            try
            {
                String[] res=args[3].Split("x".ToCharArray());
                _MaximumSize = new Size(int.Parse(res[0]), int.Parse(res[1]));
            }
            catch
            {
                _MaximumSize = new Size(15360, 8640);
            }
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.ShowInTaskbar = true;
            this.ShowIcon = true;
            // Opacity 0 keeps the window invisible until SetOpacity applies the configured value,
            // either in StartPlayBack or, in layered mode, in LoadEntry.
            this.Opacity = 0;
            Cursor.Hide();
            InitializeComponent();
        }

        /// <summary>
        /// Holds the region's opacity, copied from the settings in SetDisplaySettings and applied
        /// only by SetOpacity.
        /// </summary>
        protected double opacity = 1.0;
        private TimeSpan duration = TimeSpan.Zero;
        /// <summary>
        /// Stays at MaxValue until the first PlayDone schedules a switch, so the end-of-list test
        /// cannot succeed before any image has been timed.
        /// </summary>
        private DateTime switchTime = DateTime.MaxValue;
        /// <summary>
        /// LoadEntry replaces this with the entry's DefaultDisplayTime in seconds. LoadEntry keeps
        /// only files with positive durations, so this value is used only once index has passed the
        /// end of the list.
        /// </summary>
        private TimeSpan defaultDuration = new TimeSpan(0, 0, 10);
	    private const int WS_EX_LAYERED = 0x00080000;

        #region Dll functions to make a transparent window
	    [DllImport("User32", SetLastError=false, CharSet=CharSet.Auto)]
	    public static extern int SetWindowLong(IntPtr hWnd, int Index, int Value);

	    protected override CreateParams CreateParams{
		    get {
			    // add the no-activate, tool window and topmost styles to the form
			    CreateParams createParams = base.CreateParams;
			    // ORs the extra flags into the base extended style, so every flag the base form
			    // sets is kept. LoadEntry reads this getter again when it adds the layered flag.
			    createParams.ExStyle |= 134217864;
			    return createParams;
		    }
	    }

        /// <summary>
        /// Show a (partial) transparent form supporting per pixel alpha channels.
        /// Uses maximum opacity.
        /// </summary>
        /// <param name="bitmap">The bitmap to display as window</param>
	    public void SetBitmap(Bitmap bitmap) {
		    SetBitmap(bitmap, 255);
	    }

        /// <summary>
        /// Makes the bitmap the whole window surface through UpdateLayeredWindow, which needs the
        /// layered style to be set first; LoadEntry sets it just before calling. The window takes
        /// the bitmap's pixel size and the form's current Left and Top. The opacity argument scales
        /// each pixel's own alpha: 255 leaves the image's alpha as it is, and 128 halves it.
        /// </summary>
        public void SetBitmap(Bitmap bitmap, Byte opacity) 
        {
            // Blending with AC_SRC_ALPHA needs an alpha channel, so any other format is rejected
            // before a GDI handle is taken.
            if (bitmap.PixelFormat != PixelFormat.Format32bppArgb)
                throw new ApplicationException("The bitmap must be 32ppp with alpha-channel.");

            IntPtr screenDc = Win32.GetDC(IntPtr.Zero);
            IntPtr memDc = Win32.CreateCompatibleDC(screenDc);
            IntPtr hBitmap = IntPtr.Zero, oldBitmap = IntPtr.Zero;

            try 
            {
                hBitmap = bitmap.GetHbitmap(Color.FromArgb(0));  // grab a GDI handle from this GDI+ bitmap
                // Selecting the bitmap into the memory DC makes it the source surface. The object
                // selected before it is kept so it can be put back before the bitmap is deleted.
                oldBitmap = Win32.SelectObject(memDc, hBitmap);
                Win32.Size newSize = new Win32.Size(bitmap.Width, bitmap.Height);
                Win32.Point sourceLocation = new Win32.Point(0, 0);
                Win32.Point newLocation = new Win32.Point(this.Left, this.Top);
                Win32.BLENDFUNCTION blend = new Win32.BLENDFUNCTION();
                blend.BlendOp = Win32.AC_SRC_OVER;
                blend.BlendFlags = 0;
                blend.SourceConstantAlpha = opacity;
                blend.AlphaFormat = Win32.AC_SRC_ALPHA;
                
                // Position, size and image go in one call, so the window moves and redraws
                // together.
                Win32.UpdateLayeredWindow(this.Handle, screenDc, ref newLocation, ref newSize, memDc, ref sourceLocation, 0, ref blend, Win32.ULW_ALPHA);
            }
            finally
            {
                // The finally block releases every handle even when GetHbitmap or
                // UpdateLayeredWindow throws. The bitmap is selected out of the memory DC before
                // DeleteObject, because GDI will not delete an object that is still selected into
                // a DC.
                Win32.ReleaseDC(IntPtr.Zero, screenDc);
                // If GetHbitmap threw, hBitmap is still zero and nothing was selected, so only the
                // DCs are released.
                if (hBitmap != IntPtr.Zero)
                {
                    Win32.SelectObject(memDc, oldBitmap);
                    Win32.DeleteObject(hBitmap);
                }
                Win32.DeleteDC(memDc);
            }
        }
        #endregion


        /// <summary>
        /// Holds the size parsed in the constructor.
        /// </summary>
        private Size _MaximumSize = Size.Empty;
        public override Size MaximumSize
        {
            get
            {
                return _MaximumSize;
            }
            set
            {
                base.MaximumSize = value;
            }
        }

        private void ImageViewer2_Load(object sender, EventArgs e)
        {
            SendToBack();
        }

        /// <summary>
        /// Runs once the form is first displayed. The process ID becomes both Name and window
        /// title, and the coordinator is started with it, so Init must already have been called or
        /// coordinator is null here.
        /// </summary>
        private void ImageViewer2_Shown(object sender, EventArgs e)
        {
            Name = System.Diagnostics.Process.GetCurrentProcess().Id.ToString();
            Text = Name; 
            coordinator.Start(Name);
        }

        /// <summary>
        /// Can be called from any thread. Off the UI thread it calls itself again through Invoke
        /// and blocks until the name has been set.
        /// </summary>
        public void SetName(String name)
        {
            if (InvokeRequired)
            {
                Invoke((Action<String>)SetName, name);
            }
            else
            {
                Name = name;
            }
        }

        private ViewerCoordinator coordinator;

        #region "Viewer interface" 

        public void Init(ViewerCoordinator coordinator)
        {
            this.coordinator = coordinator;
        }

        public ViewerCoordinator serverCon { get { return coordinator; } }

        public String Identifier
        {
            get
            {
                return Constants.Identifier;
            }
        }

        /// <summary>
        /// Shared result flag. Every action clears or sets it and NoError returns it, so it
        /// reflects only the most recent action.
        /// </summary>
        private Boolean actionSuccess = false;
        /// <summary>
        /// Needs Init first, since all progress is reported through serverCon. When the call is
        /// marshalled, the inner call sets the final flag value before Invoke returns.
        /// </summary>
        public void InitViewer(IRegionDisplaySettings settings)
        {
            actionSuccess = false;
            if (InvokeRequired)
            {
                Invoke((Action<IRegionDisplaySettings>)InitViewer, settings);
                return;
            }
            try
            {
                regionDisplaySettings = settings;
                serverCon.SendMessage("Init ");
                SetDisplaySettings(settings);
                CheckCursor();
                serverCon.SendMessage("Display settings loaded");
                serverCon.SendMessage("Init Position (" + Left + "," + Top + ")(" + Width +"," + Height +")");
                actionSuccess = true;
            }
            catch (Exception e)
            {
                // Reporting the failure can itself throw if the coordinator connection is not
                // ready. That exception is swallowed so the flag still ends up false.
                try
                {
                    serverCon.SendMessage("Init Failed: " + e.Message + e.StackTrace);
                    serverCon.SendMessage("Shutting down");
                }
                catch
                {
                    //This is because we might not be able to connect yet
                }
                actionSuccess = false;
            }
        }

        /// <summary>
        /// Position in files of the next image to show. PlayDone advances it and LoadNext preloads
        /// the file at that position.
        /// </summary>
        private Int32 index = 0;
        private List<IMediaFile> files;
        private IRegionDisplaySettings regionDisplaySettings;
        private IPlayListEntry entry;
        /// <summary>
        /// The fitted window rectangle in layered mode, kept while the window is parked away so
        /// StartPlayBack can move it back.
        /// </summary>
        private Rectangle savePosition;
        /// <summary>
        /// True when images are drawn through the layered window rather than the PictureBoxes;
        /// LoadEntry decides this.
        /// </summary>
        private Boolean runTransparent;

        /// <summary>
        /// Needs InitViewer to have set regionDisplaySettings. It sizes the window to the region,
        /// picks the display mode, keeps only IMAGE files with positive durations, sorts them, fits
        /// the window around the first image and draws that image while the window is still hidden.
        /// Any exception, including an empty media list or no image left after filtering, is
        /// reported and leaves NoError false.
        /// </summary>
        public void LoadEntry(IPlayListEntry entry)
        {
            this.entry = entry;
            actionSuccess = false;
            if (InvokeRequired)
            {
                Invoke((Action<IPlayListEntry>)LoadEntry, entry);
                return;
            }
            try
            {
                serverCon.SendMessage("IMG: Load: Load playlist");
                Left = regionDisplaySettings.X;
                Top = regionDisplaySettings.Y;
                Width = regionDisplaySettings.Width;
                Height = regionDisplaySettings.Height;
                serverCon.SendMessage("Load Position (" + Left + "," + Top + ")(" + Width + "," + Height + ")");
                serverCon.SendMessage("IMG: Load:  Max: (" + MaximumSize.Width + "," + MaximumSize.Height + ") Size: (" + Left + ";" + Top + ")(" + Width + "," + Height + ")");

                defaultDuration = new TimeSpan(0, 0, entry.DefaultDisplayTime);
                files = new List<IMediaFile>();
                serverCon.SendMessage("IMG: Load: Filter out all non image files");
                TimeSpan dur = TimeSpan.Zero;
                // Layered mode is chosen only on Windows (it needs user32 and gdi32), when the
                // first media file is an image, the region has no solid back colour and its
                // opacity is at least 1. If any of these fails, the PictureBox mode is used.
                runTransparent = entry.MediaFiles[0].MediaType == "IMAGE" && Environment.OSVersion.Platform == PlatformID.Win32NT;
                if (regionDisplaySettings.BackColor != Color.Empty && regionDisplaySettings.BackColor != Color.Transparent)
                {
                    runTransparent = false;
                }
                if( regionDisplaySettings.Opacity < 1)
                {
                    runTransparent = false;
                }
                if (!runTransparent)
                {
                    serverCon.SendMessage("IMG: Load: Use standard mode to show slideshow");
                        // Both boxes fill the form and use Zoom, so each image is scaled to fit
                        // with its aspect ratio kept. They start hidden, and SwitchView1 later
                        // reveals the first one.
                        pictureBox1 = new PictureBox();
                        pictureBox2 = new PictureBox();
                    // 
                    // pictureBox1
                    // 
                    this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
                    this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
                    this.pictureBox1.Location = new System.Drawing.Point(0, 0);
                    this.pictureBox1.Margin = new System.Windows.Forms.Padding(0);
                    this.pictureBox1.Name = "pictureBox1";
                    this.pictureBox1.Size = new System.Drawing.Size(108, 0);
                    this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
                    this.pictureBox1.TabIndex = 0;
                    this.pictureBox1.TabStop = false;
                    // 
                    // pictureBox2
                    // 
                    this.pictureBox2.Dock = System.Windows.Forms.DockStyle.Fill;
                    this.pictureBox2.Location = new System.Drawing.Point(0, 0);
                    this.pictureBox2.Margin = new System.Windows.Forms.Padding(0);
                    this.pictureBox2.Name = "pictureBox2";
                    this.pictureBox2.Size = new System.Drawing.Size(108, 0);
                    this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
                    this.pictureBox2.TabIndex = 1;
                    this.pictureBox2.TabStop = false;

                    this.Controls.Add(this.pictureBox2);
                    this.Controls.Add(this.pictureBox1);
                    pictureBox1.Visible = false;
                    pictureBox2.Visible = false;
                }
                else
                {
                    serverCon.SendMessage("IMG: Load: Use PerPixelAlpha to show image");
                }
                for (Int32 i = 0; i < entry.MediaFiles.Count; i++)
                {
                    IMediaFile file = entry.MediaFiles[i];
                    if (file.MediaType == "IMAGE") 
                    {
                        // Resolves a relative path against the process's current directory and
                        // writes the absolute path back into the entry's own file object.
                        file.FileURL = new FileInfo(file.FileURL).FullName;
                        // Files with a zero or negative duration are dropped and do not add to the
                        // total. For example, durations of 5 s, 0 s and 3 s keep two files and
                        // give 8 s.
                        if (file.Duration > TimeSpan.Zero)
                        {
                            files.Add(file);
                            dur += file.Duration;
                        }
                    }
                }
                duration = dur;
                // PlayUntil holds ticks. When it is set, the time left until that moment replaces
                // the summed durations, and PlayDone then ends on the clock alone without
                // switching images.
                if (entry.PlayUntil > 0)
                {
                    serverCon.SendMessage("IMG: Load: Will use one file optimization. play until " + new DateTime(entry.PlayUntil).ToString());
                    duration = new DateTime(entry.PlayUntil) - DateTime.Now;
                }
                serverCon.SendMessage("IMG: Load: duration = " + duration);
                serverCon.SendMessage("IMG: Load: Filtered files count: " + files.Count);
                SortFiles<IMediaFile> sorter = new SortFiles<IMediaFile>();
                serverCon.SendMessage("IMG: Load: Sort files");
                // SortFiles decides the order, and PlayDone shows the files strictly in the
                // resulting list order.
                files.Sort(sorter);

                serverCon.SendMessage("IMG: Load: Load first image to show");
                // files[0] throws when no image survived the filter, and that exception lands in
                // the catch below.
                serverCon.SendMessage("IMG: Load: " + files[0].FileURL);
                serverCon.SendMessage("IMG: Load: Calculate image position");
                Image img = Image.FromFile(files[0].FileURL);
                Color backGround = regionDisplaySettings.BackColor;
                serverCon.SendMessage("IMG: Load: Check if transparent or image");
                // With no solid back colour, the window itself shrinks to the image so the rest of
                // the region stays uncovered. With a solid colour, the whole region is painted and
                // Zoom fits the image instead.
                if (backGround == Color.Empty || backGround == Color.Transparent || runTransparent)
                {
                    Size imageSize = img.Size;
                    Size windowSize = this.Size;
                    serverCon.SendMessage("IMG: Load: ImageSize=(" + imageSize.Width + "," + imageSize.Height + ") windowSize=(" + windowSize.Width + "," + windowSize.Height + ")");
                    // Only oversized images are scaled; smaller ones keep their size and are
                    // centred. The larger of the two ratios is used so that both sides fit. For
                    // example, a 1920x1080 image in an 800x600 window gives xAdj 2.4 and yAdj 1.8,
                    // so both sides are divided by 2.4 to give 800x450, and the centring below
                    // gives x 0 and y 75.
                    if (imageSize.Width > windowSize.Width || imageSize.Height > windowSize.Height)
                    {
                        serverCon.SendMessage("IMG: Load: Recalc size due to oversized image");
                        decimal xAdj = (decimal)imageSize.Width / (decimal)windowSize.Width;
                        decimal yAdj = (decimal)imageSize.Height / (decimal)windowSize.Height;
                        Int32 w, h;
                        if (xAdj > yAdj)
                        {
                            w = decimal.ToInt32((decimal)imageSize.Width / xAdj);
                            h = decimal.ToInt32((decimal)imageSize.Height / xAdj);
                        }
                        else
                        {
                            w = decimal.ToInt32((decimal)imageSize.Width / yAdj);
                            h = decimal.ToInt32((decimal)imageSize.Height / yAdj);
                        }
                        imageSize = new Size(w, h);
                    }
                    Int32 x = (windowSize.Width - imageSize.Width) / 2;
                    Int32 y = (windowSize.Height - imageSize.Height) / 2;
                    // The offset is relative to the region's top-left corner. SetImageSettings
                    // adds it to Left and Top and resizes the form to the image size.
                    picturePosition = new Rectangle(new Point(x,y), imageSize);
                    serverCon.SendMessage("IMG: Load: x:" + x + " y:" + y + " w:" + imageSize.Width + " h:" + imageSize.Height);
                    serverCon.SendMessage("IMG: Load: Set postion and size");
                    SetImageSettings();
                }
                else
                {
                    ResumeLayout(false);
                    BackColor = backGround;
                    if (!runTransparent)
                    {
                        pictureBox1.BackColor = backGround;
                    }
                    ResumeLayout(true);
                }
                serverCon.SendMessage("IMG: Load: Load first image");
                if( !runTransparent)
                {
                    pictureBox1.Image = img;
                    SwitchView1();
                }
                else
                {
                    serverCon.SendMessage("IMG: Load: size alpha from to ("+Left+","+Top+":"+Width+","+Height+") ("+picturePosition.Left+","+picturePosition.Top+":"+picturePosition.Width+","+picturePosition.Height+")");
                    // Captures the fitted, centred rectangle before the window is moved away.
                    savePosition = new Rectangle(Left, Top, Width, Height);
                    ResumeLayout(false);
                    // Parks the window entirely above and to the left of the coordinator's
                    // top-left point, so the bitmap is drawn out of view. StartPlayBack moves the
                    // window back to savePosition.
                    Point p = coordinator.GetTopLeft();
                    Left = p.X - Width;
                    Top = p.Y - Height;
                    SetOpacity();
                    // SetBitmap throws unless this file decodes to 32-bit ARGB, and that exception
                    // is reported by the catch below.
                    Bitmap bitmap = (Bitmap)Image.FromFile(files[0].FileURL);
                    // Adds the layered flag to the extended style taken from CreateParams.
                    // UpdateLayeredWindow fails on a window that lacks this flag.
                    SetWindowLong(Handle, -20, CreateParams.ExStyle | WS_EX_LAYERED);
                    SetBitmap(bitmap, 255);
                    serverCon.SendMessage("IMG: Load: size 3 (" + Left + "," + Top + ")(" + Width + "," + Height + ")");
                    ResumeLayout(true);
                }
                serverCon.SendMessage("IMG: Load: Load Done");
                actionSuccess = true;
            }
            catch( Exception e )
            {
                serverCon.SendMessage("IMG: Load: Failed! " + e.Message + e.StackTrace);
                actionSuccess = false;
            }
        }

        /// <summary>
        /// Makes the loaded slideshow visible. In layered mode it moves the parked window back; in
        /// PictureBox mode it raises Opacity from 0. A PlayUntil deadline is measured again here
        /// because time has passed since LoadEntry.
        /// </summary>
        public void StartPlayBack()
        {
            serverCon.SendMessage("IMG: Start playback");
            if (runTransparent)
            {
                SetupTransparentImage();
            }
            else
            {
                SetOpacity();
            }
            if (entry.PlayUntil > 0)
                duration = new TimeSpan(entry.PlayUntil - DateTime.Now.Ticks);
            serverCon.SendMessage("IMG: Play: Duration: "+duration);
            actionSuccess = true;
        }

        private void SetupTransparentImage()
        {
            if (InvokeRequired)
            {
                Invoke((Action)SetupTransparentImage);
                return;
            }
            ResumeLayout(false);
            Left = savePosition.X;
            Top = savePosition.Y;
            ResumeLayout(true);

        }

        private void SetOpacity()
        {
            if (InvokeRequired)
            {
                Invoke((Action)SetOpacity);
                return;
            }
            Opacity = opacity;
        }

        public void Cleanup()
        {
        }

        public void CloseWindow()
        {
            if (InvokeRequired)
            {
                Invoke((Action)CloseWindow);
                return;
            }
            Close();
        }

        /// <summary>
        /// Invoke runs Hide on the UI thread; when called from the UI thread itself, it runs
        /// directly.
        /// </summary>
        public void StopPlayBack()
        {
            serverCon.SendMessage("IMG: Stop playback");
            Invoke((Action)Hide);
            actionSuccess = true;
        }

        /// <summary>
        /// Polled by the coordinator. Each call tests for the end and also advances the slideshow
        /// when a switch is due, so images change only as often as the method is polled. It returns
        /// true once the PlayUntil moment is reached or, without a deadline, once the last image's
        /// time has run out.
        /// </summary>
        public Boolean PlayDone()
        {
            if (entry.PlayUntil > 0)
            {
                if (DateTime.Now >= new DateTime(entry.PlayUntil))
                    return true;
            }
            else
            {
                // Trace with A (5 s) and B (3 s). The first call schedules a switch 5 s ahead,
                // sets index to 1 and preloads B into the hidden box. A call after 5 s swaps the
                // boxes, schedules 3 s for B and moves index to 2. Once those 3 s pass, index
                // equals Count and the deadline has passed, so this test returns true.
                if (index >= files.Count && switchTime <= DateTime.Now)
                {
                    serverCon.SendMessage("IMG: Play Done!");
                    return true;
                }
                TimeSpan displayTime;
                if (files.Count > index && files[index].Duration > TimeSpan.Zero)
                {
                    displayTime = files[index].Duration;
                }
                else
                {
                    displayTime = defaultDuration;
                }
                // The first image is already on screen from LoadEntry, so this branch only starts
                // its timer and preloads the next image. The switch test below cannot fire in the
                // same call, because switchTime was just set in the future.
                if (index == 0)
                {
                    switchTime = DateTime.Now.Add(displayTime);
                    serverCon.SendMessage("IMG: Show firstItem " + files[index].FileURL);
                    index++;
                    LoadNext();
                }
                if (switchTime <= DateTime.Now)
                {
                    switchTime = DateTime.Now.Add(displayTime);
                    serverCon.SendMessage("IMG: Show nextItem " + files[index].FileURL);
                    // SwitchView shows the preloaded image. Only after that is index advanced and
                    // the following file loaded into the box that was just hidden.
                    SwitchView();
                    index++;
                    LoadNext();
                }
            }
            return false;
        }

        public Boolean LoadWaitDone()
        {
            return true;
        }

        public TimeSpan Duration
        {
            get
            {
                return duration;
            }
        }

        /// <summary>
        /// Shrinks the window to a 100 by 100 square whose bottom-right corner sits at position,
        /// and makes it fully transparent. Any failure is swallowed and leaves NoError false.
        /// </summary>
        public void Clean(Point position)
        {
            actionSuccess = false;
            if (!InvokeRequired)
            {
                try
                {
                    Location = new Point(position.X - 100, position.Y - 100);
                    Width = 100;
                    Height = 100;
                    Opacity = 0;
                    // This can run before Init, so the coordinator is checked first.
                    if (serverCon != null)
                    {
                        serverCon.SendMessage("Clean Position (" + Left + "," + Top + ")(" + Width + "," + Height + ")");
                    }
                    actionSuccess = true;
                }
                catch
                {
                    actionSuccess = false;
                    //Do nothing, terminating anyway
                }
            }
            else
            {
                Invoke((Action<Point>)Clean, position);
            }
        }

        public Boolean NoError
        {
            get
            {
                return actionSuccess;
            }
        }


        /// <summary>
        /// TransparencyColor takes precedence over BackColor. The form is painted in that colour
        /// and the same colour is made see-through, so uncovered parts of the region show whatever
        /// lies beneath. An error leaves the earlier values in place.
        /// </summary>
        private void SetDisplaySettings(IRegionDisplaySettings settings)
        {
            try
            {
                opacity = settings.Opacity;
                serverCon.SendMessage("DISPLAY: Back=" + settings.BackColor.ToString() + " Transp=" + settings.TransparencyColor.ToString() + " opacity=" + settings.Opacity.ToString());
                if (settings.TransparencyColor != Color.Empty)
                {
                    BackColor = settings.TransparencyColor;
                    TransparencyKey = settings.TransparencyColor;
                }
                else
                {
                    BackColor = settings.BackColor;
                    TransparencyKey = Color.Empty;
                }
            }
            catch
            {
                //Ignore any problem with settings, assume they are default
            }
        }

        private void CheckCursor()
        {
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)CheckCursor);
                return;
            }
            // Any value other than "true", ignoring case, leaves the cursor hidden as the
            // constructor left it.
            if (regionDisplaySettings.Configuration.GetStringValue("ShowCursor").ToLower() == "true")
            {
                serverCon.SendMessage("URL: Load: Show cursor");
                Cursor.Show();
            }
        }


        /// <summary>
        /// Will switch between the two views
        /// </summary>
        private void SwitchView()
        {
            // Both boxes fill the form, so the hidden box is revealed before the visible one is
            // hidden; this keeps an image on screen throughout the swap. showing1 records which
            // box holds the current image. The layered window has no boxes: the image is drawn on
            // it as LoadEntry drew the first one.
            if (runTransparent)
            {
                Invoke((MethodInvoker)delegate
                {
                    using (Bitmap bitmap = (Bitmap)Image.FromFile(files[index].FileURL))
                    {
                        SetBitmap(bitmap, 255);
                    }
                });
                return;
            }
            if (showing1)
            {
                SwitchView2();
                SwitchView1();
            }
            else
            {
                SwitchView1();
                SwitchView2();
            }
            showing1 = !showing1;
        }

        private void SwitchView1()
        {
            if (pictureBox1.InvokeRequired)
            {
                pictureBox1.Invoke((MethodInvoker)SwitchView1);
                return;
            }
            // Toggles rather than sets, so it depends on SwitchView calling both boxes in matched
            // pairs. LoadEntry's single call turns the first box on.
            pictureBox1.Visible = !pictureBox1.Visible;
        }

        private void SwitchView2()
        {
            if (pictureBox2.InvokeRequired)
            {
                pictureBox2.Invoke((MethodInvoker)SwitchView2);
                return;
            }
            pictureBox2.Visible = !pictureBox2.Visible;
        }

        /// <summary>
        /// True while pictureBox1 holds the image on screen; LoadNext writes into the other box.
        /// </summary>
        Boolean showing1 = true;

        /// <summary>
        /// Preloads files[index] into the box that is not on screen and disposes the image it
        /// replaces there. It does nothing once index has reached the end of the list, nor in
        /// layered mode, which has no boxes.
        /// </summary>
        private void LoadNext()
        {
            if (!InvokeRequired) 
            {
                serverCon.SendMessage("IMG: Play: Load Next Image");
                Image oldImage = null;
                if (index < files.Count && !runTransparent)
                {
                    serverCon.SendMessage("IMG: Play: Load: " + files[index].FileURL);
                    if (showing1)
                    {
                        oldImage = pictureBox2.Image;
                        pictureBox2.Image = Image.FromFile(files[index].FileURL);
                    }
                    else
                    {
                        oldImage = pictureBox1.Image;
                        pictureBox1.Image = Image.FromFile(files[index].FileURL);
                    }
                    if (oldImage != null)
                    {
                        oldImage.Dispose();
                    }
                }
            } 
            else
            {
                Invoke((MethodInvoker)LoadNext);
            }
        }

        /// <summary>
        /// Moves the form by picturePosition's offset and sizes it to the fitted image. Errors from
        /// setting the bounds are ignored.
        /// </summary>
        private void SetImageSettings()
        {
            if (!this.InvokeRequired)
            {
                try
                {
                    Left += picturePosition.Left;
                    Top += picturePosition.Top;
                    this.Size = picturePosition.Size;
                }
                catch
                {
                }
            }
            else
            {
                this.Invoke((MethodInvoker)SetImageSettings);
            }
        }

        private Rectangle picturePosition;

        /// <summary>
        /// Looks for ImagePlugin.xml in a plugins folder two directory levels above the folder
        /// holding this assembly's first module. For example, an assembly in X\A\B loads
        /// X\plugins\ImagePlugin.xml. A missing file makes doc.Load throw to the caller.
        /// </summary>
        public IViewerPluginHandler GetHandler()
        {
            IViewerPluginHandler handler = new RemoteHandler();
            String path = new DirectoryInfo(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName)).Parent.Parent.FullName;
            path = new FileInfo(System.IO.Path.Combine(System.IO.Path.Combine(path, "plugins"), "ImagePlugin.xml")).FullName;
            XmlDocument doc = new XmlDocument();
            // A null resolver stops the loader from fetching external DTDs or entities referenced
            // in the file.
            doc.XmlResolver = null;
            doc.Load(path);
            handler.Init(doc);
            return handler;
        }

        #endregion


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ImageViewer2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.Cursor = System.Windows.Forms.Cursors.No;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ImageViewer2";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "ImageViewer2";
            this.TopMost = true;
            this.TransparencyKey = System.Drawing.SystemColors.Control;
            this.Load += new System.EventHandler(this.ImageViewer2_Load);
            this.Shown += new System.EventHandler(this.ImageViewer2_Shown);
            this.ResumeLayout(false);

        }

        #endregion
        private IContainer components;
        /// <summary>
        /// LoadEntry creates both boxes only in PictureBox mode; they stay null in layered mode.
        /// </summary>
        private PictureBox pictureBox1;
        private PictureBox pictureBox2;
    }
}
