/*
 * Draws the normal picture, then, while the shared Form1.status is above zero, overlays the
 * matching message centred on a white box.
 */
using System.Drawing;
using System.Windows.Forms;

	
	public class MyPictureBox : PictureBox
	{
		/// <summary>
		/// Indexed by Form1.status; status 0 draws nothing, and entry 13 is empty.
		/// </summary>
		string[] msg = {"", "Loading", "Saving File", "Bad URL", "Unknown Host", "Not Available", "Can't Connect",
						"Unsupported Format", "Unknown Error", "Updating", "Update Complete", "No Update", "Try Later", ""};
		Font font = new Font("Arial", 12, FontStyle.Bold);
		Brush brush = new SolidBrush(Color.Black);
		Brush whiteBrush = new SolidBrush(Color.White);
                
		protected override void OnPaint (PaintEventArgs pe)
		{
		 	Graphics graphics = pe.Graphics;
			
			// Let the base class handle the event 
			base.OnPaint(pe);
			
			if(Form1.status > 0)
			{
				SizeF size = graphics.MeasureString(msg[Form1.status], font);
				// The box is 20 px wider and taller than the text and starts 10 px left of and
				// above where the text is drawn.
				Rectangle rect = new Rectangle(Size.Width/2-(int)size.Width/2-10,
          										Size.Height/2-10, (int)size.Width+20, (int)size.Height+20);
				
				graphics.FillRectangle(whiteBrush, rect);
				graphics.DrawString(msg[Form1.status], font, brush, Size.Width/2-(int)size.Width/2,
									Size.Height/2);
			}
			
			
		}

}
