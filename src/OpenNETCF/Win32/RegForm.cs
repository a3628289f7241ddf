/*
 * Defines registry root keys and a registration dialog that derives a five-digit code from the
 * Owner value under ControlPanel\Owner and checks the typed text against it. On a match the text
 * is written to a local file and the dialog closes with OK. The constructor builds the controls,
 * computes the expected code, then loads any stored text into regcode. The on-screen keyboard is
 * created at load and enabled only while the entry box has focus.
 */
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System;
using Microsoft.WindowsCE.Forms;
using OpenNETCF.Win32;
using System.Text;

namespace OpenNETCF.Win32
{
    public sealed class Registry
    {
        // HKEY_LOCAL_MACHINE
        public static readonly RegistryKey LocalMachine = new RegistryKey((UInt32)0x80000002, "\\HKEY_LOCAL_MACHINE", true, true);
        // HKEY_CURRENT_USER
        public static readonly RegistryKey CurrentUser = new RegistryKey((UInt32)0x80000001, "\\HKEY_CURRENT_USER", true, true);
        // HKEY_CLASSES_ROOT
        public static readonly RegistryKey ClassesRoot = new RegistryKey((UInt32)0x80000000, "\\HKEY_CLASSES_ROOT", true, true);
        // HKEY_USERS
        public static readonly RegistryKey Users = new RegistryKey((UInt32)0x80000003, "\\HKEY_USERS", true, true);
    }
}


public class RegForm : System.Windows.Forms.Form
	{
		public TextBox Username;
		private Label label1;
		private Button CancelButton;
		private Button LogonButton;
		private Label label2;
		private MainMenu mainMenu1;
		private InputPanel inputPanel1;
		private RegistryKey registryKey;
		private string rpnstring;
		public string regcode = "";

		public RegForm()
		{
		
		InitializeComponent();
		makerpn();
		readcode();
		
		
		}

		/// <summary>
		/// A missing or unreadable file leaves regcode empty; only IOException is caught.
		/// </summary>
		protected void readcode(){
		    try
		    {
		  	BinaryReader br = new BinaryReader(File.OpenRead("evwcv.dll"));
		    	regcode = br.ReadString();
		    	br.Close();
		    }
		    catch(IOException)
		    {
		    }
		}

		protected void makerpn(){
			registryKey = Registry.CurrentUser.OpenSubKey("ControlPanel\\Owner");
			byte[] temp;
			temp = (byte[]) registryKey.GetValue("Owner");
			char[] tempchar;
			// The first 72 bytes become 36 UTF-16 characters; the loop then stops k at the first
			// NUL, so k is the name length, at most 36.
			tempchar = Encoding.Unicode.GetChars(temp, 0, 72);
			int c = 0, k;
			for(k=0; k<36; k++)
			{
			  if(tempchar[k] == 0)
			  {
				break;
			  }
			}
			// Names of up to 10 characters sum every character; longer ones sum only the first
			// five and the last five.
			if(k<=10)	
			for(int cnt=0; cnt<k; cnt++)
			{
				c = c + tempchar[cnt];
			}
			else
			{
				for(int cnt=0; cnt<5; cnt++)
				{
					c = c + tempchar[cnt];
				}
				for(int cnt=k-5; cnt<k; cnt++)
				{
					c = c + tempchar[cnt];
				}
			}
			  
			// For example, a character sum of 100 gives 3200 + 415 = 3615, which keeps its low 16
			// bits and pads to "03615".
			c = (c << 5) + 415;
			int i = c & 0x0000FFFF;
			rpnstring = i.ToString("00000");
		}
		
		
		protected override void Dispose( bool disposing )
		{
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			this.LogonButton = new System.Windows.Forms.Button();
			this.Username = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.CancelButton = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			// 
			// LogonButton
			// 
			this.LogonButton.Location = new System.Drawing.Point(56, 92);
			this.LogonButton.Text = "Register";
			this.LogonButton.Click += new System.EventHandler(this.LogonButton_Click);
			// 
			// Username
			// 
			this.Username.Location = new System.Drawing.Point(64, 60);
			this.Username.Size = new System.Drawing.Size(128, 22);
			this.Username.Text = "";
			this.Username.LostFocus += new System.EventHandler(this.Username_LostFocus);
			this.Username.GotFocus += new System.EventHandler(this.Username_GotFocus);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(75, 40);
			this.label1.Size = new System.Drawing.Size(80, 20);
			this.label1.Text = "Enter Code:";
			// 
			// CancelButton
			// 
			this.CancelButton.Location = new System.Drawing.Point(136, 92);
			this.CancelButton.Text = "Cancel";
			this.CancelButton.Click += new System.EventHandler(this.CancelButton_Click);
			// 
			// label2
			// 
			this.label2.Enabled = false;
			this.label2.Font = new System.Drawing.Font("Times", 16F, System.Drawing.FontStyle.Bold);
			this.label2.Size = new System.Drawing.Size(224, 32);
			this.label2.Text = "Registration";
			// 
			// RegForm
			// 
			this.BackColor = System.Drawing.Color.LightGray;
			this.ClientSize = new System.Drawing.Size(216, 140);
			this.ControlBox = false;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.CancelButton);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.Username);
			this.Controls.Add(this.LogonButton);
			this.Location = new System.Drawing.Point(13,100);
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Text = "PelreRix";
			this.Load += new System.EventHandler(this.LogonForm_Load);

		}
		
		
		private void LogonButton_Click(object sender,System.EventArgs e)
		{
		  
			if(CheckUser(Username.Text))
			{
			    try
			    {
			  	// FileMode.Create replaces earlier stored text; a write IOException is ignored and
			  	// the dialog still returns OK.
			  	BinaryWriter bw = new BinaryWriter(File.Open("evwcv.dll",FileMode.Create));
			    	bw.Write(Username.Text);
			    	bw.Close();
			    }
			    catch(IOException)
			    {
			    }
			    DialogResult = DialogResult.OK;
			}
			else
			{
			  	MessageBox.Show("Code is Invalid.\nPlease Try Again", "Invalid Registration");
			}
		}

		private void CancelButton_Click(object sender,System.EventArgs e)
		{
		  DialogResult = DialogResult.Cancel;
		}
		
		public bool CheckUser(string username)
		{
		    // Ordinal, case-sensitive match against the computed five-digit string.
		    if(username.ToString().Equals(rpnstring))
		    {
		      return true; 
		    }
		    else
		    {
		      return false;
		    }	
		}

		private void LogonForm_Load(object sender, System.EventArgs e)
		{
		      // Created at load so the focus handlers below have an instance to toggle.
		      inputPanel1 = new InputPanel();
		}

		private void Username_GotFocus(object sender, System.EventArgs e)
		{
			inputPanel1.Enabled = true;
		}

		private void Username_LostFocus(object sender, System.EventArgs e)
		{
			inputPanel1.Enabled = false;
		}
		

		
	}
