// Stand-in for UI Extensions' UICircle: a ring graphic filled over fillPercent (0 to 100) of its turn, which the
// scripts count down and read.
namespace UnityEngine.UI.Extensions
{
	public class UICircle : MaskableGraphic
	{
		public int fillPercent = 100;
	}
}
