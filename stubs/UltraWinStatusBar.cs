// Stand-in for the Infragistics UltraWinStatusBar control, which no registry serves: the main
// window sets its Text, and Windows Forms' StatusBar shows it.
namespace Infragistics.Win.UltraWinStatusBar
{
	public class UltraStatusBar : System.Windows.Forms.StatusBar
	{
	}
}
