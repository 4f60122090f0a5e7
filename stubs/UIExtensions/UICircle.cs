// Stand-in for UI Extensions' UICircle: a ring graphic whose filled part (fillPercent) the scripts set and read.
namespace UnityEngine.UI.Extensions
{
	public class UICircle : MaskableGraphic
	{
		public int fillPercent = 100;
		public bool fill = true;
		public int thickness = 5;
		public int segments = 360;
	}
}
