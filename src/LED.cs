/*
 * Draws one of three embedded LED bitmaps, chosen by an index set through setLED, into a fixed 100
 * by 100 area using the public image attributes.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Windows.Forms;


public class LED : Control
{
		Image[] leds;
		public ImageAttributes ia = new ImageAttributes();
		/// <summary>
		/// Index into leds (0 black, 1 red, 2 green); starts red and changes show only at the next
		/// paint.
		/// </summary>
		int led = 1;
		public LED()
		{
			Assembly asm;
			asm = Assembly.GetExecutingAssembly();
			leds = new Image[3];
			leds[0] = new Bitmap (asm.GetManifestResourceStream("blackled.gif"));
			leds[1] = new Bitmap (asm.GetManifestResourceStream("redled.gif"));
			leds[2] = new Bitmap (asm.GetManifestResourceStream("greenled.gif"));
		}
		public void setLED(int i)
      	{
			led = i;
      	}
      	
	
	protected override void OnPaint(PaintEventArgs e)
	{
		e.Graphics.DrawImage(leds[led], new Rectangle(0, 0, 100, 100), 0, 0, 100, 100, GraphicsUnit.Pixel ,ia);
		base.OnPaint(e);
	}
}
