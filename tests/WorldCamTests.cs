/*
 * Drives the WorldCam main window and its registration dialog through xUnit tests without showing
 * them. Menu items are found by their text, and private controls and fields are reached by
 * reflection. A background loop on a local HttpListener serves test images and counts them in
 * served. Tests wait on that count, on the static Form1.status and on the LED value, pumping
 * window messages while they wait. Parallel runs are off because tests share the folder,
 * Form1.status and WebRequest.DefaultWebProxy, which the update tests reroute and Dispose
 * restores.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds Form1 as Main does, without showing it, so Load and its registration check do
/// not run. Images come from a server on 127.0.0.1. The tests own the program's folder and empty
/// it first.
/// </summary>
public class WorldCamTests : IDisposable
{
	const string Folder = "\\My Documents\\WorldCam\\";
	/// <summary>
	/// Captured when the class is first used, so Dispose can put it back after a test has pointed
	/// the default proxy elsewhere.
	/// </summary>
	static readonly IWebProxy SystemProxy = WebRequest.DefaultWebProxy;
	/// <summary>
	/// An 8 by 8 JPEG, which is why a served image shows up as a picture 8 pixels wide.
	/// </summary>
	static readonly byte[] Jpeg = MakeJpeg();
	readonly HttpListener server = new HttpListener();
	readonly string address;
	/// <summary>
	/// Incremented by the Serve thread through Interlocked and read by the test thread inside
	/// WaitFor polls.
	/// </summary>
	int served;
	Form1 form;

	public WorldCamTests()
	{
		Directory.CreateDirectory(Folder);
		foreach (string file in Directory.GetFiles(Folder))
			File.Delete(file);
		address = "http://127.0.0.1:" + FreePort() + "/";
		server.Prefixes.Add(address);
		server.Start();
		// Made a background thread so the blocking GetContext loop cannot keep the process alive.
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public void Dispose()
	{
		// Exit is also what stops the form's worker thread, as ExitEndsTheWorker checks.
		if (form != null)
			Menu("File", "Exit").PerformClick();
		WebRequest.DefaultWebProxy = SystemProxy;
		server.Close();
	}

	[Fact]
	public void StartBuildsTheWindowAndItsMenus()
	{
		Start();
		Assert.Equal(new[] { "File", "Webcams", "Delay", "Help" }, Texts(form.Menu));
		Assert.Equal(new[] { "Save", "Update", "Exit" }, Texts(Menu("File")));
		Assert.Equal(new[] { "Favorites", "Norway", "Japan" }, Texts(Menu("Webcams")));
		Assert.Equal(new[] { "Oslo Harbour", "Bergen Wharf" }, Texts(Menu("Webcams", "Norway")));
		Assert.Equal(new[] { "None", "1 Sec", "5 Sec", "15 Sec", "30 Sec", "1 Min", "5 Min" }, Texts(Menu("Delay")));
		// "1 Sec" starts checked, matching the "1" in the countdown label.
		Assert.Equal(new[] { "1 Sec" }, Menu("Delay").MenuItems.Cast<MenuItem>().Where(item => item.Checked).Select(item => item.Text));
		Assert.Equal(new[] { "About" }, Texts(Menu("Help")));
		Assert.Equal(4, form.Controls.OfType<PictureButton>().Count());
		Assert.Single(form.Controls.OfType<LED>());
		Assert.Equal("Go", Field<Button>(form, "goBtn").Text);
		Assert.Equal("1", Field<Label>(form, "timerLbl").Text);
		Assert.NotNull(form.pictureBox1.Image);
	}

	[Fact]
	public void RegistrationAsksForTheCodeRefusesAWrongOneAndCancels()
	{
		// Writes the owner as UTF-16 bytes padded to 36 characters (72 bytes), and only when the
		// key is absent.
		if (Registry.CurrentUser.OpenSubKey("ControlPanel\\Owner") == null)
			Registry.CurrentUser.CreateSubKey("ControlPanel\\Owner").SetValue("Owner", Encoding.Unicode.GetBytes("Test Owner".PadRight(36, '\0')));
		RegForm reg = new RegForm();
		// No stored code, so Form1_Load shows the dialog.
		Assert.False(reg.CheckUser(reg.regcode));
		reg.Username.Text = "wrong";
		Assert.False(reg.CheckUser(reg.Username.Text));
		Click(Field<Button>(reg, "CancelButton"));
		Assert.Equal(DialogResult.Cancel, reg.DialogResult);
	}

	[Fact]
	public void GoShowsTheTypedAddress()
	{
		Start();
		Go(address + "cam.jpg", 0);
		Assert.Equal(1, served);
		Assert.Equal(8, form.pictureBox1.Image.Width);
	}

	[Fact]
	public void PlayReloadsEveryDelayUntilStopAndRefreshFetchesOnce()
	{
		Start();
		Menu("Delay", "5 Sec").PerformClick();
		Go(address + "cam.jpg", 0);
		Click(Field<PictureButton>(form, "playBtn"));
		// The countdown runs with the LED at 0, then the next fetch follows.
		WaitFor(() => Field<Label>(form, "timerLbl").Text == "3" && Led() == 0);
		// Go made the first fetch, so 3 means two fetches while playing.
		WaitFor(() => served == 3);
		// A refresh while playing fetches at once and playing goes on.
		Click(Field<PictureButton>(form, "refreshBtn"));
		// One fetch from the refresh and one from the next timed cycle, which shows playing
		// carried on.
		WaitFor(() => served == 5);
		Click(Field<PictureButton>(form, "stopBtn"));
		WaitFor(() => Led() == 1);
		// Longer than the 5 second delay, so a timer still running would have fetched again.
		Pump(6000);
		Assert.Equal(5, served);
		Click(Field<PictureButton>(form, "refreshBtn"));
		WaitFor(() => served == 6 && Led() == 1);
		Pump(6000);
		Assert.Equal(6, served);
	}

	[Fact]
	public void DelayItemsSetTheIntervalAndOnlyTheChosenIsChecked()
	{
		Start();
		string[] seconds = { "0", "1", "5", "15", "30", "60", "300" };
		MenuItem delay = Menu("Delay");
		for (int z = 0; z < seconds.Length; z++)
		{
			delay.MenuItems[z].PerformClick();
			Assert.Equal(seconds[z], Field<Label>(form, "timerLbl").Text);
			Assert.Equal(new[] { delay.MenuItems[z] }, delay.MenuItems.Cast<MenuItem>().Where(item => item.Checked));
		}
	}

	[Fact]
	public void SaveWritesTheDownloadedBytesUnchanged()
	{
		Start();
		// Sent without a length, so Run reads to the end of the stream.
		Go(address + "chunked.jpg", 0);
		Menu("File", "Save").PerformClick();
		WaitFor(() => Form1.status == 0);
		string[] saved = Directory.GetFiles(Folder, "WCV_*.jpg");
		Assert.Single(saved);
		// The name is WCV_, six digits, a dash, six digits and .jpg.
		Assert.Matches(@"WCV_\d{6}-\d{6}\.jpg$", saved[0]);
		// The file must equal the served bytes, so the image is not re-encoded.
		Assert.Equal(Jpeg, File.ReadAllBytes(saved[0]));
	}

	[Fact]
	public void FavoritesAreReadAtStartAndLoadTheirAddress()
	{
		// The line without a comma is skipped, and the text after a second comma is dropped from
		// the address.
		File.WriteAllText(Folder + "favorites.txt", "Cam," + address + "cam.jpg\nno address\nSecond," + address + "cam.jpg,more\n");
		Start();
		Assert.Equal(new[] { "Cam", "Second" }, Texts(Menu("Webcams", "Favorites")));
		Menu("Webcams", "Favorites", "Second").PerformClick();
		Assert.Equal(address + "cam.jpg", Field<TextBox>(form, "textBox1").Text);
		Assert.Equal("Second - WorldCam", form.Text);
		WaitFor(() => served == 1 && Form1.status == 0);
	}

	[Fact]
	public void LocalPresetsComeBeforeTheEmbeddedOnesAndLoadTheirAddress()
	{
		File.WriteAllText(Folder + "presets.xml", "<PelreRix date=\"1\"><country name=\"Here\"><webcam name=\"Local\" url=\"" + address.Substring(7) + "cam.jpg\"/></country></PelreRix>");
		Start();
		// The local file's country stands alone, and Norway and Japan are absent.
		Assert.Equal(new[] { "Favorites", "Here" }, Texts(Menu("Webcams")));
		Menu("Webcams", "Here", "Local").PerformClick();
		Assert.Equal(address + "cam.jpg", Field<TextBox>(form, "textBox1").Text);
		Assert.Equal("Local - WorldCam", form.Text);
		WaitFor(() => served == 1 && Form1.status == 0);
	}

	[Fact]
	public void FailedFetchesShowTheirMessage()
	{
		Start();
		Go("no address", 3);
		Go("http://nohost.invalid/cam.jpg", 4);
		// FreePort released that port, so nothing listens there.
		Go("http://127.0.0.1:" + FreePort() + "/cam.jpg", 6);
		// Not answered, so the request's own 10 second timeout ends it.
		Go(address + "silent", 5);
	}

	[Fact]
	public void ANonImageShowsUnsupportedFormatAndThePictureStillPaints()
	{
		Start();
		Go(address + "cam.jpg", 0);
		Go(address + "text.txt", 7);
		using (Bitmap shot = new Bitmap(224, 200))
			form.pictureBox1.DrawToBitmap(shot, new Rectangle(0, 0, 224, 200));
		Go(address + "cam.jpg", 0);
	}

	[Fact]
	public void AboutShowsItsBox()
	{
		Start();
		Form box = null;
		// A thread of its own, whose message queue holds no quit message from an earlier Exit.
		Thread thread = new Thread(delegate()
		{
			// The timer ticks in the message loop that runs on this thread while About is open. It
			// finds the box by its title and closes it so PerformClick can return.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 200;
			timer.Tick += delegate
			{
				box = Application.OpenForms.Cast<Form>().FirstOrDefault(open => open.Text == "About...");
				if (box != null)
				{
					timer.Stop();
					box.Close();
				}
			};
			timer.Start();
			Menu("Help", "About").PerformClick();
		});
		thread.Start();
		Assert.True(thread.Join(10000));
		Assert.NotNull(box);
	}

	[Fact]
	public void ExitEndsTheWorker()
	{
		Start();
		Thread worker = Field<Thread>(form, "animate");
		Menu("File", "Exit").PerformClick();
		// A join within 2 seconds shows Exit ends the worker thread.
		Assert.True(worker.Join(2000));
	}

	[Fact]
	public void UpdateReplacesThePresetsAndTheNextStartReadsThem()
	{
		string newer = Path.GetTempFileName();
		File.WriteAllText(newer, "<PelreRix date=\"20990101\"><country name=\"New\"><webcam name=\"New Cam\" url=\"new.example/cam.jpg\"/></country></PelreRix>");
		int port = FreePort();
		// The helper script gets the port and the path of the newer presets file.
		ProcessStartInfo info = new ProcessStartInfo("python3", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "presets_server.py") + " " + port + " " + newer);
		info.UseShellExecute = false;
		using (Process presetsServer = Process.Start(info))
		{
			try
			{
				WaitFor(() => Listens(port));
				Start();
				// The update request then goes through the proxy to the script.
				WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", port);
				Menu("File", "Update").PerformClick();
				// Status is checked right after PerformClick, so Update finishes on the calling
				// thread.
				Assert.Equal(10, Form1.status);
				Assert.Equal(new[] { "Favorites", "New" }, Texts(Menu("Webcams")));
				Assert.Equal(new[] { "New Cam" }, Texts(Menu("Webcams", "New")));
				Menu("File", "Exit").PerformClick();
				// A fresh form still lists "New", so Update stored the presets where a start reads
				// them.
				Start();
				Assert.Equal(new[] { "Favorites", "New" }, Texts(Menu("Webcams")));
			}
			finally
			{
				presetsServer.Kill();
			}
		}
	}

	[Fact]
	public void UpdateWithNoServerOrAnAnswerThatIsNotPresetsSaysTryLaterAndKeepsThePresets()
	{
		Start();
		// Nothing listens on that port, so the update request fails.
		WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", FreePort());
		Menu("File", "Update").PerformClick();
		Assert.Equal(12, Form1.status);
		TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
		proxy.Start();
		// A one-shot proxy that reads the request and answers 200 with a body that is not presets
		// XML.
		proxy.BeginAcceptTcpClient(delegate(IAsyncResult result)
		{
			using (TcpClient client = proxy.EndAcceptTcpClient(result))
			{
				client.GetStream().Read(new byte[4096], 0, 4096);
				byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\n\r\nnot presets");
				client.GetStream().Write(answer, 0, answer.Length);
			}
		}, null);
		WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", ((IPEndPoint)proxy.LocalEndpoint).Port);
		Menu("File", "Update").PerformClick();
		proxy.Stop();
		Assert.Equal(12, Form1.status);
		// The embedded countries are still listed after both failures.
		Assert.Equal(new[] { "Favorites", "Norway", "Japan" }, Texts(Menu("Webcams")));
	}

	void Start()
	{
		form = new Form1();
		// Run updates the countdown label through Invoke, which needs a window handle.
		IntPtr handle = form.Handle;
	}

	/// <summary>
	/// Types the address, presses Go and waits for Run to end in the given status.
	/// </summary>
	void Go(string url, int status)
	{
		Field<TextBox>(form, "textBox1").Text = url;
		Click(Field<Button>(form, "goBtn"));
		// Waits for both the status and the LED back at 1.
		WaitFor(() => Form1.status == status && Led() == 1);
	}

	int Led()
	{
		// Reads the private int led inside the LED control, which is 0 during a countdown and 1
		// when idle.
		return Field<int>(Field<LED>(form, "led"), "led");
	}

	MenuItem Menu(params string[] path)
	{
		Menu menu = form.Menu;
		foreach (string text in path)
			menu = menu.MenuItems.Cast<MenuItem>().First(item => item.Text == text);
		// With an empty path the form's main menu is returned, and the cast to MenuItem throws.
		return (MenuItem)menu;
	}

	static string[] Texts(Menu menu)
	{
		return menu.MenuItems.Cast<MenuItem>().Select(item => item.Text).ToArray();
	}

	static T Field<T>(object owner, string name)
	{
		// Searches only fields declared on the runtime type. A wrong name leaves GetField null,
		// and the GetValue call then throws.
		return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
	}

	static void Click(Control control)
	{
		// Calls the protected OnClick directly, because PerformClick on a Button does nothing
		// while the never-shown form leaves it unselectable.
		typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
	}

	static void WaitFor(Func<bool> done)
	{
		Stopwatch watch = Stopwatch.StartNew();
		// Polls about every 50 ms for up to 20 seconds. Pumping lets Invoke calls from the worker
		// and form timers run on this thread.
		while (!done() && watch.ElapsedMilliseconds < 20000)
			Pump(50);
		// Checks once more so a timeout fails with an assertion.
		Assert.True(done());
	}

	static void Pump(int milliseconds)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (watch.ElapsedMilliseconds < milliseconds)
		{
			// Handles queued messages, including Invoke requests and timer ticks.
			Application.DoEvents();
			Thread.Sleep(20);
		}
	}

	static int FreePort()
	{
		// Port 0 lets the system choose a free port, which is freed again for the caller to use.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	static bool Listens(int port)
	{
		try
		{
			// A refused connection throws SocketException and counts as not listening.
			new TcpClient("127.0.0.1", port).Close();
			return true;
		}
		catch (SocketException)
		{
			return false;
		}
	}

	static byte[] MakeJpeg()
	{
		using (Bitmap bitmap = new Bitmap(8, 8))
		using (MemoryStream stream = new MemoryStream())
		{
			bitmap.Save(stream, ImageFormat.Jpeg);
			return stream.ToArray();
		}
	}

	/// <summary>
	/// Answers /cam.jpg with a length, /chunked.jpg without one, /silent never, and anything else
	/// with text that is not an image. Counts the images sent.
	/// </summary>
	void Serve()
	{
		try
		{
			while (true)
			{
				// Throws once Dispose closes the listener, and the catch below then ends the loop.
				HttpListenerContext context = server.GetContext();
				string path = context.Request.Url.AbsolutePath;
				if (path == "/silent")
					continue;
				byte[] body = Encoding.ASCII.GetBytes("not an image");
				if (path.EndsWith(".jpg"))
				{
					body = Jpeg;
					// Counted before the body is written, so a count can precede delivery.
					Interlocked.Increment(ref served);
				}
				if (path == "/chunked.jpg")
					context.Response.SendChunked = true;
				else
					context.Response.ContentLength64 = body.Length;
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}
		catch (Exception)
		{
			// The listener was closed.
		}
	}
}
