// Stand-in for the DevExpress library: colour lookup of the active look and feel.
using System.Drawing;

namespace DevExpress.LookAndFeel.Helpers
{
	/// <summary>Look and feel of a container control.</summary>
	public class ContainerUserLookAndFeel : UserLookAndFeel
	{
	}

}

namespace DevExpress.LookAndFeel
{
	public static class LookAndFeelHelper
	{
		/// <summary>The colour as the look and feel shows it; without skins that is the colour itself.</summary>
		public static Color GetSystemColor(UserLookAndFeel lookAndFeel, Color color) { return color; }
	}
}
