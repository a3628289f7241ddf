/*
 * Fills the form's webcam menu from preset XML and refreshes it from a web service. The
 * constructor reads presets at once: the saved local file first, or the embedded resource if that
 * read throws. updatePresets sends the known preset date, rebuilds the menus from the reply, saves
 * it as the new local file, and sets Form1.status to a message code before repainting the picture
 * box. Both paths add one menu per country element and pass each entry's name and URL to
 * addMenuItem.
 */
using System;
using System.Net;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using System.Reflection;

public class ParseXML
{
	/// <summary>
	/// Date of the last presets read, sent as the date query parameter of the update request.
	/// </summary>
	long fileDate;
	string date;
	Form1 theForm;
	Assembly asm;

	public ParseXML(Form1 f)
	{
		theForm = f;
		asm = Assembly.GetExecutingAssembly();
		readPresets();
	}

	public void updatePresets(){
		
		try
		{
			string url = "http://presets.example/servlet/UpdatePresets?date="+fileDate;
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
			HttpWebResponse response = (HttpWebResponse)request.GetResponse();
		
			Stream receiveStream = response.GetResponseStream();
			StreamReader readStream = new StreamReader(receiveStream);
					
			string line=null;
			string buffer=null;
			// Lines are joined with no separator; an empty body leaves buffer null, so LoadXml
			// throws into the general catch.
			while((line = readStream.ReadLine()) != null)
				buffer += line;
			readStream.Close();

			XmlDocument doc = new XmlDocument(); 
			doc.XmlResolver = null;
			doc.LoadXml(buffer);
			XmlElement root = doc.DocumentElement;
						
			date = root.GetAttribute("date");
			// A date that is not a number throws here, before any menu changes, so the old menus
			// stay.
			fileDate = long.Parse(date);

			// the menus are cleared only once the answer has been read as presets
			if(response.StatusCode == HttpStatusCode.OK)
			{
				Console.WriteLine("Good");
				// Menus and nameUrl are cleared together, and favorites is put back as the first
				// item.
				theForm.webcams.MenuItems.Clear();
				theForm.nameUrl.Clear();
				theForm.webcams.MenuItems.Add(theForm.favorites);
			}

			XmlNodeList eList = doc.GetElementsByTagName("country");
			foreach(XmlElement el in eList){
			
				string name = el.GetAttribute("name");
			
				theForm.webcamMenu = new MenuItem();
				theForm.webcamMenu.Text = name;
				theForm.webcams.MenuItems.Add(theForm.webcamMenu);
				// Every child element of a country is taken as an entry by its name and url
				// attributes, whatever its tag.
				foreach(XmlElement el2 in el){
				
					string name2 = el2.GetAttribute("name");
					string url2 = el2.GetAttribute("url");
					theForm.addMenuItem(name2, url2);
					
				}
		    }
			// Saving comes after the menus are rebuilt, so a write failure keeps the new menus but
			// still reports status 12.
			StreamWriter myFile = File.CreateText("\\My Documents\\WorldCam\\presets.xml");
			myFile.Write(buffer);
			myFile.Close();
			// 10 shows "Update Complete"; a timeout gives 11, "No Update"; other failures give 12,
			// "Try Later".
			Form1.status = 10;
			theForm.pictureBox1.Refresh();
		
	    }
		catch(WebException e)
		{
			if(e.Status == WebExceptionStatus.Timeout)
			{
				Console.WriteLine("No update available");
				Form1.status = 11;
				theForm.pictureBox1.Refresh();
			}
			else
			{
				Console.WriteLine("Error. Try later.");
				Form1.status = 12;
				theForm.pictureBox1.Refresh();
			}
		}
		catch(Exception e)
		{
			// an answer that is not presets, or presets that can't be saved
			Console.WriteLine(e);
			Form1.status = 12;
			theForm.pictureBox1.Refresh();
		}
	}

	public void readPresets(){
	
		//read local XML file first. If that fails, read in resource file.
	  
		XmlTextReader textReader = null;
		try{
			
		 	textReader  = new XmlTextReader("\\My Documents\\WorldCam\\presets.xml");
			textReader.XmlResolver = null;
			textReader.WhitespaceHandling = WhitespaceHandling.None;

			
			while(textReader.Read()){
			
				if(textReader.NodeType == XmlNodeType.Element){
			
			
					if(textReader.Name.Equals("PelreRix")){
				
		        			// The date attribute sets fileDate for the next update request.
		        			date = textReader.GetAttribute("date");
						fileDate = long.Parse(date);
						Console.WriteLine(fileDate);
		    			}

					if(textReader.Name.Equals("country")){
				
						string name = textReader.GetAttribute("name");
			
						theForm.webcamMenu = new MenuItem();
						theForm.webcamMenu.Text = name;
						theForm.webcams.MenuItems.Add(theForm.webcamMenu);
		    			}
			
					if(textReader.Name.Equals("webcam")){
				
						string name = textReader.GetAttribute("name");
		        			string url = textReader.GetAttribute("url");
						
						theForm.addMenuItem(name, url);
		    			}
				}
			}
		textReader.Close();
		}
		catch(Exception){//parse resource file	
			if(textReader != null)
				textReader.Close();
			// drop what the local file added before it failed
			theForm.webcams.MenuItems.Clear();
			theForm.nameUrl.Clear();
			theForm.webcams.MenuItems.Add(theForm.favorites);
			// The resource read has no catch, so a failure here propagates out of the constructor.
			textReader  = new XmlTextReader(asm.GetManifestResourceStream("presets.xml"));
			textReader.WhitespaceHandling = WhitespaceHandling.None;

			
			while(textReader.Read()){
			
				if(textReader.NodeType == XmlNodeType.Element){
			
			
					if(textReader.Name.Equals("PelreRix")){
				
		        			date = textReader.GetAttribute("date");
						fileDate = long.Parse(date);
						Console.WriteLine(fileDate);
		    			}

					if(textReader.Name.Equals("country")){
				
						string name = textReader.GetAttribute("name");
			
						theForm.webcamMenu = new MenuItem();
						theForm.webcamMenu.Text = name;
						theForm.webcams.MenuItems.Add(theForm.webcamMenu);
		    			}
			
					if(textReader.Name.Equals("webcam")){
				
						string name = textReader.GetAttribute("name");
		        			string url = textReader.GetAttribute("url");
						
						theForm.addMenuItem(name, url);
		    			}
				}
			}
		textReader.Close();
		}


	}
}
