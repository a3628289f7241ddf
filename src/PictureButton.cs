/*
 * A control that draws a pressed image while the mouse is held and the normal image otherwise,
 * with white pixels transparent, then centres its Text over it.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;


	public class PictureButton : Control
	{
		Image backgroundImage;
        Image pressedImage;
		/// <summary>
		/// Set on mouse down and cleared on mouse up; each change invalidates the control to
		/// repaint.
		/// </summary>
		bool pressed = false;
		public ImageAttributes ia = new ImageAttributes();
        
		
		public PictureButton()
		{
		  
		}

		public Image BackgroundImage
		{
			get
			{
				return backgroundImage;
				
			}
			set
			{
				backgroundImage = value;
			}
		}	
		public Image PressedImage
		{
			get
			{
				return pressedImage;
			}
			set
			{
				pressedImage = value;
			}
		}
	
		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			pressed = true;
			Invalidate();
			base.OnMouseDown(e);
		}
	        
    	protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
    	{
			pressed = false;
			Invalidate();
			base.OnMouseUp(e);
  		}
	
		protected override void OnPaint(PaintEventArgs e)
		{
			
			// A key from white to white makes pure white transparent; it is reset on every paint,
			// replacing any key set on ia from outside.
			ia.SetColorKey(Color.FromArgb(255,255,255), Color.FromArgb(255,255,255));
			
			// Falls back to the normal image when no pressed image is set; only the source's
			// top-left 100 by 100 pixels are drawn.
			if (pressed && pressedImage != null)
			{
				e.Graphics.DrawImage(pressedImage, new Rectangle(0, 0, 100, 100), 0, 0, 100, 100, GraphicsUnit.Pixel ,ia);
			}
			else
			{
				e.Graphics.DrawImage(backgroundImage, new Rectangle(0, 0, 100, 100), 0, 0, 100, 100, GraphicsUnit.Pixel, ia);
			}
		

	        	if (Text.Length > 0)
			{

				SizeF size = e.Graphics.MeasureString(Text, Font);
				using (SolidBrush brush = new SolidBrush(ForeColor))
					e.Graphics.DrawString(Text, Font, brush, (ClientSize.Width-size.Width) / 2, (ClientSize.Height-size.Height) / 2);
			}
		

			base.OnPaint(e);
		}
	}
