/*
 * Shows images fetched over HTTP from a webcam address, reloading them on a timer and saving the
 * latest download to a file on request. The constructor builds the controls and menus, loads
 * bookmarks from a text file, creates a ParseXML with this form, and starts a background thread
 * that runs Run. The UI handlers never touch the network themselves; they set shared fields (uri,
 * running, refresh, record, interval and the static status), which Run polls. Run downloads the
 * bytes into inBuf, decodes a Bitmap, passes it to the picture box through Invoke, and then counts
 * down interval seconds, checking the flags once a second.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Threading;
using System.Net;
using System.IO;
using System.Reflection;
using System.Globalization;


public class Form1 : System.Windows.Forms.Form
{
	 private MainMenu mainMenu1;
	 private TextBox textBox1;
	 private PictureButton stopBtn;
	 private PictureButton playBtn;
	 private PictureButton recBtn;
	 private PictureButton refreshBtn;
	 private Button goBtn;
	public MenuItem webcamMenu;
	public Hashtable nameUrl;
    private MenuItem file;
    private MenuItem update;
    private MenuItem save;
    private MenuItem exit;
    private MenuItem delay;
    private MenuItem help;
    private MenuItem about;
    /// <summary>
    /// Has room for 20 entries, but ReadBookmarks fills at most the first 15.
    /// </summary>
    private MenuItem[] favs;
    /// <summary>
    /// Eight slots, of which only indexes 0 to 6 are created and used.
    /// </summary>
    private MenuItem[] rates;
    public MenuItem favorites;
    public MenuItem webcams;
	 /// <summary>
	 /// Number of bookmark lines stored so far in title and url; Run declares its own local of the
	 /// same name.
	 /// </summary>
	 private int count = 0;
	 /// <summary>
	 /// Seconds to wait between fetches. At 0 the countdown in Run is skipped, so the next fetch
	 /// follows at once while playing.
	 /// </summary>
	 private int interval = 1;
	 /// <summary>
	 /// title and url are parallel arrays: index i of each holds one bookmark, and a null title
	 /// marks the first unused slot.
	 /// </summary>
	 private string[] title = new string[20];
	private	 string[] url = new string[20];
	 private string[] fields = new string[2];
	 /// <summary>
	 /// Address that Run fetches next. It is replaced by the Go button, favorites and presets.
	 /// </summary>
	 private string uri = "http://";
	 public MyPictureBox pictureBox1;
    Label timerLbl;
    private LED led;
      
    private ParseXML parsexml;
	
    /// <summary>
    /// Background thread running Run, so network waits do not block the form.
    /// </summary>
    Thread animate;
    bool run;
    /// <summary>
    /// running is continuous play; refresh asks for a fetch. Either one keeps Run's inner loop
    /// going.
    /// </summary>
    bool running;
    bool refresh;
	/// <summary>
	/// Numeric code set before many pictureBox1.Refresh calls: 1 a new address, 2 recording, 3 to 8
	/// fetch errors, 9 preset update, 13 delay changed, 0 cleared.
	/// </summary>
	static public int status = 0;
    bool record;
    /// <summary>
    /// Bytes of the last download. SaveIt writes them unchanged, so a saved file is exactly what
    /// the server sent.
    /// </summary>
    byte [] inBuf;
    int bytesToRead;
    /// <summary>
    /// Countdown value shared with SetTimerLabel, which shows it on the UI thread.
    /// </summary>
    int secondsLeft;
    MemoryStream ms;
    Assembly asm;

	public Form1()
	{
		asm = System.Reflection.Assembly.GetExecutingAssembly();
		  					
		// set this to the exact size of your display to make
		// the dialog take over the entire screen
		ClientSize = new System.Drawing.Size(240, 273);
		BackColor = Color.LightGray;
		// The thread is created here but started only at the end of the constructor, once every
		// control it uses exists.
		animate = new Thread(new ThreadStart(this.Run));
		
		// add the main menu
		mainMenu1 = new MainMenu();
		nameUrl = new Hashtable();
		favs = new MenuItem[20];
		rates = new MenuItem[8];
		webcamMenu = new MenuItem();
		// Seven labels whose positions match the cases in rate_Click: index 2 ("5 Sec") sets
		// interval to 5.
		String[] rateMenu = { "None", "1 Sec", "5 Sec", "15 Sec", "30 Sec", "1 Min", "5 Min" };
		int z;
        

		// create the text entry box
		textBox1 = new TextBox();
		textBox1.Size = new System.Drawing.Size(208, 22);
        textBox1.Text = "http://";
		
		// add picture box
		pictureBox1 = new MyPictureBox();
		pictureBox1.Location = new System.Drawing.Point(8, 32);
		pictureBox1.Size = new System.Drawing.Size(224, 200);
		pictureBox1.BackColor = Color.Black;
		    // Start-up picture from an embedded resource, centered until the first download
		    // switches the box to StretchImage.
		    pictureBox1.Image = new Bitmap(asm.GetManifestResourceStream("worldcam.jpg"));
		    pictureBox1.SizeMode = PictureBoxSizeMode.CenterImage;
		
		// timer label
		timerLbl = new Label();
		timerLbl.Text = interval.ToString();
		timerLbl.Size = new System.Drawing.Size(25, 25);
		timerLbl.Location = new System.Drawing.Point(200, 245);
		
		// Stop
		stopBtn = new PictureButton();
		stopBtn.Bounds = new Rectangle(40, 240, 25, 25);
		stopBtn.BackgroundImage = new Bitmap(asm.GetManifestResourceStream("stop1.jpg"));
		stopBtn.PressedImage = new Bitmap(asm.GetManifestResourceStream("stop2.jpg"));
		stopBtn.Click +=new EventHandler(stopBtn_Click);

		
		// Play
		playBtn = new PictureButton();
		playBtn.Bounds = new Rectangle(70, 240, 25, 25);
		playBtn.BackgroundImage = new Bitmap(asm.GetManifestResourceStream("play1.jpg"));
		playBtn.PressedImage = new Bitmap(asm.GetManifestResourceStream("play2.jpg"));
        playBtn.Click +=new EventHandler(playBtn_Click);
		
		// record
		recBtn = new PictureButton();
		recBtn.Bounds = new Rectangle(100, 240, 25, 25);
		
		recBtn.BackgroundImage = new Bitmap(asm.GetManifestResourceStream("record1.jpg"));
		recBtn.PressedImage = new Bitmap(asm.GetManifestResourceStream("record2.jpg"));
		recBtn.Click += new EventHandler(recBtn_Click);

		
		// refresh
		refreshBtn = new PictureButton();
		refreshBtn.Bounds = new Rectangle(130, 240, 25, 25);
		refreshBtn.BackgroundImage = new Bitmap(asm.GetManifestResourceStream("refresh1.jpg"));
		refreshBtn.PressedImage = new Bitmap(asm.GetManifestResourceStream("refresh2.jpg"));
		refreshBtn.Click +=new EventHandler(refreshBtn_Click);

		
		// Go button
		goBtn = new Button();
		goBtn.Location = new System.Drawing.Point(208, 0);
		goBtn.Size = new System.Drawing.Size(32, 22);
		goBtn.Text = "Go";
        goBtn.Click += new EventHandler(goBtn_Click);
		
		// LED;
		led = new LED();
		led.Location = new System.Drawing.Point(175, 245);
		led.Size = new System.Drawing.Size(12, 12);
		
	        // add menus
	        file = new System.Windows.Forms.MenuItem();
	        save = new System.Windows.Forms.MenuItem();
	        // Save from the menu uses the same handler as the record button.
	        save.Click +=new EventHandler(recBtn_Click);
	        exit = new System.Windows.Forms.MenuItem();
	        exit.Click += new EventHandler(exit_Click);

	        update = new MenuItem();
	        update.Click += new EventHandler(update_Click);
	        webcams = new System.Windows.Forms.MenuItem();
	        favorites = new System.Windows.Forms.MenuItem();
	        delay = new System.Windows.Forms.MenuItem();
	        about = new System.Windows.Forms.MenuItem();
            about.Click += new EventHandler(about_Click);
	        help = new System.Windows.Forms.MenuItem();

	        file.Text = "File";

	        save.Text = "Save";

            update.Text = "Update";

	        exit.Text = "Exit";

	        favorites.Text = "Favorites";
	        webcams.Text = "Webcams";

	        delay.Text = "Delay";

	        about.Text = "About";

		 help.Text = "Help";
		 help.MenuItems.Add(about);

	        // add menus to file menu
	        file.MenuItems.Add(save);
            file.MenuItems.Add(update);
	        file.MenuItems.Add(exit);

	        // add menus to webcams menu
	        webcams.MenuItems.Add(favorites);

            // add menu items to rates menu
            for (z = 0; z < 7; z++)
            {
                rates[z] = new MenuItem();
                rates[z].Text = rateMenu[z];
                rates[z].Click += new EventHandler(rate_Click);
                delay.MenuItems.Add(rates[z]);
            }
            // Checks "1 Sec" to match the initial interval of 1.
            rates[1].Checked = true;

            // add menus to main menu

            mainMenu1.MenuItems.Add(file);
            mainMenu1.MenuItems.Add(webcams);
            mainMenu1.MenuItems.Add(delay);
            mainMenu1.MenuItems.Add(help);

	        Controls.Add(goBtn);
	        Controls.Add(stopBtn);
	        Controls.Add(playBtn);
	        Controls.Add(recBtn);
	        Controls.Add(refreshBtn);
            Controls.Add(pictureBox1);
	        Controls.Add(textBox1);
	        Controls.Add(timerLbl);
		 Controls.Add(led);
	        MaximizeBox = false;
	        Menu = mainMenu1;
	        MinimizeBox = false;
	        Text = "WorldCam";


            this.Load += new EventHandler(Form1_Load);

		// Has to come after favorites is created, because ReadBookmarks adds its entries under
		// that menu item.
		ReadBookmarks();
		
		parsexml = new ParseXML(this);

		run = true;
		
		// Started last, so Run never sees controls that are not yet built.
		animate.Start();

	}



	/// <summary>
	/// Adds a menu item under webcamMenu and records its address in nameUrl under the same text,
	/// which presets_Click later looks up.
	/// </summary>
	public void addMenuItem(string name, string url)
	{
		MenuItem item = new MenuItem();
		item.Click += new EventHandler(presets_Click);
		item.Text = name;
		webcamMenu.MenuItems.Add(item);        
		nameUrl[name] = url;
	}

    /// <summary>
    /// Outer loop: while idle, perform any pending save, otherwise poll every 100 ms. Inner loop:
    /// while playing or refreshing, fetch one image, then wait interval seconds. Every error
    /// handler clears running and refresh, so a failure ends the inner loop.
    /// </summary>
    public void Run()
    {

        while (run)
        {
            // perform a save here so the image will display
            if (!running && record)
            {
                // A save asked for while stopped is done here, then the 500 ms pause and the
                // Refresh with status 0 clear the recording notice.
                SaveIt();
                record = false;
                System.Threading.Thread.Sleep(500);
                status = 0;
                pictureBox1.Refresh();
            }
            // thread goes to sleep so form is still active
            else if (!running)
                System.Threading.Thread.Sleep(100);
            

            ///////////  loops here ////////////// 
            while (running | refresh)
            {
                // Amber while a request is in flight; green or grey is set once it ends.
                led.setLED(2);  // set LED to amber
                led.Refresh();
                HttpWebResponse httpResponse = null;

		try
                {
                    HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(uri);
				httpRequest.UserAgent = "MSIE";  // masquerade as MSIE
                    // 10000 ms. A slower server ends in a WebException with status Timeout, which
                    // shows code 5.
                    httpRequest.Timeout = 10000;

                    httpResponse = (HttpWebResponse)httpRequest.GetResponse();

                    Stream responseStream = httpResponse.GetResponseStream();
                    // ContentLength is -1 when the server sends no length, which selects the
                    // byte-by-byte branch below.
                    int count = (int)httpResponse.ContentLength;
                    int offset, actual;
                    int data;

                    // Known length: Read can return fewer bytes than asked, so the loop advances
                    // offset. For 5000 bytes arriving as 1460, 1460, 1460 and 620, offset goes
                    // 1460, 2920, 4380, 5000. If the stream ends early, the rest of inBuf stays
                    // zero.
                    if (count != -1)
                    {

                        inBuf = new byte[count];
                        bytesToRead = inBuf.Length;

                        offset = 0;
                        while (bytesToRead > 0)
                        {
                            actual = responseStream.Read(inBuf, offset, bytesToRead);
                            if (actual == 0)
                            {
                                break;
                            }
                            offset += actual;
                            bytesToRead -= actual;
                        }
                        ms = new MemoryStream(inBuf);
                    }
                    else
                    {
                        // Unknown length: bytes are copied one at a time into a growing stream,
                        // inBuf gets a copy for SaveIt, and Position returns to 0 so the Bitmap
                        // decodes from the first byte.
                        ms = new MemoryStream(4096);
                        data = 0;
                        while (data != -1)
                        {
                            data = responseStream.ReadByte();
                            if (data != -1)
                                ms.WriteByte((byte)data);
                        }
                        inBuf = ms.ToArray();
                        ms.Position = 0;
                    }

                    responseStream.Close();
                    httpResponse.Close();
                    
                    Bitmap bmp = new Bitmap(ms);
                    // Under Mono, bytes that are not an image can give a broken Bitmap rather than an
                    // ArgumentException. Reading its width raises it here, before the picture box holds it.
                    int width = bmp.Width;
                    // The picture box belongs to the UI thread, so the image is handed over through
                    // Invoke, and the one it replaces is released there.
                    pictureBox1.Invoke(new EventHandler(delegate
                    {
                        // The old image is released only after the new one is in place, so the box
                        // never holds a disposed image.
                        Image old = pictureBox1.Image;
                        pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
                        pictureBox1.Image = bmp;
                        old.Dispose();

                        // clear status bar
                        status = 0;
                        pictureBox1.Refresh();
                    }));

			/////////    Timer   /////////////
                    if (interval > 0)
                    {
                        // Green only with a delay set; at interval 0 the LED stays amber between
                        // back-to-back fetches.
                        led.setLED(0);  // set LED to green
                        led.Refresh();
                    }

                    // With interval 5 the label shows 5, 4, 3, 2, 1, one second apart, before the
                    // next fetch.
                    secondsLeft = interval;
                    // With no delay the countdown below does not run, so a save is done here.
                    if (secondsLeft == 0 && record)
                    {
                        SaveIt();
                        record = false;
                    }

                    while (secondsLeft > 0)
                    {
                        // stop timer if something goes wrong
		            if (!running | status == 1  | status == 13 | refresh)
                        {
						// Ends the wait early when play stops, a new address is chosen (1), the
						// delay changes (13) or a refresh is asked for. The status is then
						// cleared, and if play is still on the next fetch starts at once.
						status = 0;
                            led.setLED(1);  // set LED to grey
                            led.Refresh();
                            break;
                        }
                        // The label belongs to the UI thread, so its text is set through Invoke.
                        timerLbl.Invoke(new EventHandler(SetTimerLabel));
				// if record is flagged then save the image
                        if (record)
                        {
                            // A save asked for during the countdown happens within about a second,
                            // using the image just shown.
                            SaveIt();
                            record = false;
				    status = 0;
                            pictureBox1.Refresh();
                        }
                        Thread.Sleep(1000);
                        secondsLeft--;
                    }
                    // turn off update flag
                    refresh = false;
                    /////////////////////////

                }
                catch (UriFormatException)
                {
			// A malformed address gives code 3 and stops play.
			Console.WriteLine("UFE");
                    status = 3;
                    pictureBox1.Refresh();
                    running = false;
                    refresh = false;
                    led.setLED(1);  // set LED to grey
                    led.Refresh();
                }
                catch (WebException we)
                {
                    Console.WriteLine(we.Status);

                    // The WebException status picks the code: 4 for a name that will not resolve,
                    // 5 for a timeout, 6 for any other network failure.
                    if (we.Status == WebExceptionStatus.NameResolutionFailure)
                    {
                        status = 4;
				pictureBox1.Refresh();
                        running = false;
                        refresh = false;
                        led.setLED(1);  // set LED to grey
                        led.Refresh();
                    }
                    else if (we.Status == WebExceptionStatus.Timeout)
                    {
                        status = 5;
				pictureBox1.Refresh();
                        running = false;
                        refresh = false;
                        led.setLED(1);  // set LED to grey
                        led.Refresh();
                    }
                    else
                    {
						status = 6;
                        pictureBox1.Refresh();
                        running = false;
                        refresh = false;
                        led.setLED(1);  // set LED to grey
                        led.Refresh();
                    }

                }
                catch (ArgumentException ae)
                {
                    // Code 7, which includes bytes that do not decode as an image.
                    status = 7;
                    pictureBox1.Refresh();
                    Console.WriteLine(ae);
                    running = false;
                    refresh = false;
                    led.setLED(1);  // set LED to grey
                    led.Refresh();
                }
                catch (InvalidOperationException)
                {
                    status = 8;
                    pictureBox1.Refresh();
                    running = false;
                    refresh = false;
                    led.setLED(1);  // set LED to grey
                    led.Refresh();
                }
                catch (Exception e)
                {
                    // Any other exception also gets code 6 and stops play, so no failure can end
                    // the thread itself.
                    status = 6;
                    pictureBox1.Refresh();
                    Console.WriteLine(e);
                    refresh = false;
                    running = false;
                    led.setLED(1);  // set LED to grey
                    led.Refresh();
                }
                finally
                {
                    // also when a read fails, so the connection is not kept
                    if (httpResponse != null)
                        httpResponse.Close();
                }
            }
        }
    }     
    /// <summary>
    /// Writes inBuf to a file named from the local time as "WCV_", six digits, a dash, six digits,
    /// then ".jpg". The invariant culture keeps the digits the same in every locale. Every
    /// exception is only logged, so a failed save never stops the fetch loop.
    /// </summary>
    public void SaveIt()
    {
        Console.WriteLine("Saving");
        try
        {
            DateTime dt = DateTime.Now;
		string fmt = "yyMMdd-HHmmss";
            string dtStr = dt.ToString(fmt, DateTimeFormatInfo.InvariantInfo);
            // Writes nothing when no image has come yet, and closes the file when a write fails.
            File.WriteAllBytes("\\My Documents\\WorldCam\\WCV_" + dtStr + ".jpg", inBuf);
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }
    }

    /// <summary>
    /// Called through Invoke from Run, so it runs on the UI thread.
    /// </summary>
    void SetTimerLabel(object sender, EventArgs e)
    {
        timerLbl.Text = secondsLeft.ToString();
    }

    /// <summary>
    /// Clearing running makes Run's inner loop exit after its current step.
    /// </summary>
    protected override void Dispose(bool disposing) 
    {
        running = false;
        base.Dispose(disposing);
    }
    /// <summary>
    /// Each line is "title,address". Lines with fewer than two comma-separated fields are skipped,
    /// and anything after a second comma is dropped. Up to 20 entries are stored, but menu items
    /// are built only for the first 15. A missing file raises an IOException, which is logged,
    /// leaving the favorites menu empty.
    /// </summary>
    public void ReadBookmarks()
    {
        try
        {
            Console.WriteLine("Reading the contents from the file");
            StreamReader sr = File.OpenText("\\My Documents\\WorldCam\\favorites.txt");
            string input = null;
            while ((input = sr.ReadLine()) != null)
            {
		    fields = input.Split(new Char[] { ',' });
                if (fields.Length < 2 || count >= title.Length)
                    continue;
                title[count] = fields[0];
                url[count] = fields[1];
                count++;
            }

            // close the stream
            sr.Close();
            
            int z;
            for (z = 0; z < 15; z++)
            {
                if (title[z] == null)
                    break;
                favs[z] = new MenuItem();
                favs[z].Text = title[z];
                favs[z].Click += new EventHandler(favs_Click);
                favorites.MenuItems.Add(favs[z]);
            }


        }
        catch (IOException)
        {
            Console.WriteLine("No Favorites found");
        }
    }

    static void Main() 
	{
	        Application.Run(new Form1());
	}

    /// <summary>
    /// Checks registration with RegForm. If the check fails, the dialog is shown, and cancelling it
    /// closes the form.
    /// </summary>
    void Form1_Load(object sender, EventArgs e)
    {
        RegForm reg = new RegForm();

        if (reg.CheckUser(reg.regcode))
        {
            reg.Dispose();
        }
        else
        {
            if (reg.ShowDialog() == DialogResult.Cancel)
            {
                reg.Dispose();
                Close();
            }
        }
    }

    /// <summary>
    /// Clearing both flags lets Run's loops end, so the background thread does not keep fetching
    /// after the window is gone.
    /// </summary>
    protected override void OnClosed(EventArgs e)
    {
        running = false;
        run = false;
        animate = null;
        Application.Exit();
    }

    /// <summary>
    /// Does the same shutdown as OnClosed when Exit is picked from the menu.
    /// </summary>
    void exit_Click(object sender, EventArgs e)
    {
        running = false;
        run = false;
        animate = null;
        Application.Exit();
    }

    void about_Click(object sender, EventArgs e)
    {
        MessageBox.Show("  WorldCam Viewer 1.1\n\nCopyright © Sample Vision\n\n  wcv@viewer.example",
            "About...");
    }

    /// <summary>
    /// Status 1 also makes a countdown in progress break off, so the typed address loads at once
    /// instead of after the delay.
    /// </summary>
    void goBtn_Click(object sender, EventArgs e)
    {
	this.Text = "WorldCam";
	status = 1;
        uri = textBox1.Text;
        refresh = true;
    }

	/// <summary>
	/// The countdown checks running each second, so it stops within about a second; a request
	/// already in flight still completes.
	/// </summary>
	void stopBtn_Click(object sender, EventArgs e)
    {
        Console.WriteLine("stop");
        running = false;
        led.setLED(1);  // set LED to grey
        led.Refresh();
    }
	void playBtn_Click(object sender, EventArgs e)
    {
        Console.WriteLine("play");
        // Run's idle loop sees this within about 100 ms and starts fetching.
        running = true;
    }
	/// <summary>
	/// Only raises the flag; Run performs the save while idle, during the countdown, or straight
	/// after a fetch when the delay is 0.
	/// </summary>
	void recBtn_Click(object sender, EventArgs e)
    {
        Console.WriteLine("rec");
	    status = 2;
        pictureBox1.Refresh();
        record = true;
    }
	void refreshBtn_Click(object sender, EventArgs e)
    {
        Console.WriteLine("refresh");
        refresh = true;
    }

    /// <summary>
    /// Unchecks all seven rate items, so that only the one chosen afterwards shows a check.
    /// </summary>
    void resetCheck()
    {
        int z;
        for (z = 0; z < 7; z++)
        {
            rates[z].Checked = false;
        }
    }
    /// <summary>
    /// Finds which rate item was clicked by reference and maps its index to seconds: 0, 1, 5, 15,
    /// 30, 60 or 300. Status 13 breaks off any countdown in progress, so a playing stream uses the
    /// new delay from the next fetch.
    /// </summary>
    void rate_Click(object sender, EventArgs e)
    {
        int z;

        for (z = 0; z < 7; z++)
        {
            if (sender.Equals(rates[z]))
            {
                switch (z)
                {
                    case 0:
                        interval = 0;
                        timerLbl.Text = interval.ToString();
						status = 13;
                        resetCheck();
                        rates[0].Checked = true;
                        break;
                    case 1:
                        interval = 1;
                        timerLbl.Text = interval.ToString();
                        status = 13;
				resetCheck();
                        rates[1].Checked = true;
                        break;
                    case 2:
                        interval = 5;
                        timerLbl.Text = interval.ToString();
                        status = 13;
				resetCheck();
                        rates[2].Checked = true;
                        break;
                    case 3:
                        interval = 15;
                        timerLbl.Text = interval.ToString();
                        status = 13;
				resetCheck();
                        rates[3].Checked = true;
                        break;
                    case 4:
                        interval = 30;
                        timerLbl.Text = interval.ToString();
                        status = 13;
				resetCheck();
                        rates[4].Checked = true;
                        break;
                    case 5:
                        interval = 60;
                        timerLbl.Text = interval.ToString();
                        status = 13;
				resetCheck();
                        rates[5].Checked = true;
                        break;
                    case 6:
                        interval = 300;
                        timerLbl.Text = interval.ToString();
                        status = 13;
				resetCheck();
                        rates[6].Checked = true;
                        break;
                }
            }
        }
    }
    /// <summary>
    /// Finds the clicked favorite by reference among the first 15 slots and loads its address,
    /// setting the window title from the bookmark title.
    /// </summary>
    void favs_Click(object sender, EventArgs e)
    {
        int z;

        for (z = 0; z < 15; z++)
        {
            if (sender.Equals(favs[z]))
            {
			status = 1;
                pictureBox1.Refresh();
                uri = url[z];
                textBox1.Text = url[z];
			this.Text = title[z] + " - WorldCam";
                refresh = true;
            }
        }
    }

    /// <summary>
    /// Shows code 9, then asks ParseXML to update the presets; the call runs on the UI thread.
    /// </summary>
    void update_Click(object sender, EventArgs e)
    {
	    status = 9;
            pictureBox1.Refresh();
            parsexml.updatePresets();
    }

    void presets_Click(object sender, EventArgs e)
    {
        MenuItem item = (MenuItem)sender;
        string thishttp = "http://" + nameUrl[item.Text];
	    status = 1;
            pictureBox1.Refresh();
        uri = thishttp;
        textBox1.Text = thishttp;
	this.Text = item.Text + " - WorldCam";
        refresh = true; 
    }
}
