/*
 * A launcher page given parameters plus commit, cancel and other-action callbacks, and declaring
 * its layout format.
 */
using QuavoZa.Startup.Bumblebee.UI.Pages;
using System;

namespace QuavoZa.Startup.Bumblebee.UI.Pages
{
	public interface ILauncherPage
	{
		void Init(StartupParameters parameters, Action commit, Action cancel, IOtherActionsCallback otherActions);
		void Commit();
		LauncherPageFormatEnum PageFormat { get; }
	}
}
