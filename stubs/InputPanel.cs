// Stand-in for Microsoft.WindowsCE.Forms.InputPanel, the handheld's on-screen keyboard (a device
// that this desktop lacks): it only keeps the Enabled flag that RegForm sets.
namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel
	{
		bool enabled;

		public bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				enabled = value;
			}
		}
	}
}
