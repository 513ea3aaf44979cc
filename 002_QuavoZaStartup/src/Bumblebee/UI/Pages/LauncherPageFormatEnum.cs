/*
 * Page layout: full screen, or shown together with a logotype.
 */
namespace QuavoZa.Startup.Bumblebee.UI.Pages
{
	public enum LauncherPageFormatEnum
	{
		FullScreen,
		WithLogotype
	}
}
