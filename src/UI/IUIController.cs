using System;

namespace UI
{
	/// <summary>
	/// A controller of one UI view that RootUIController can register. RequestFocus asks the root
	/// to hide the other views and show this one; its bool says whether the HUD stays visible.
	/// </summary>
	public interface IUIController
	{
		event Action<IUIController, bool> RequestFocus;
		event Action<IUIController> ViewShown;
		event Action<IUIController> ViewHidden;

		bool IsViewVisible { get; }
		UIViewType UIViewType { get; }

		void ShowView();
		void HideView(bool gamePaused = false);
	}
}
