using System.Drawing;

namespace LORRARO.Properties
{
	/// <summary>
	/// Resources embedded in the assembly.
	/// </summary>
	internal static class Resources
	{
		/// <summary>
		/// The window icon (a blank placeholder).
		/// </summary>
		internal static Icon TU_Signet
		{
			get { return new Icon (typeof(Resources).Assembly.GetManifestResourceStream ("LORRARO.Properties.TU_Signet.ico")); }
		}
	}
}
