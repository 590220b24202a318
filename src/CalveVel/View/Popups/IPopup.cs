/*
 * Declares a popup that shows and hides either directly or through async calls whose callback
 * receives the popup. StateWindow names the four phases around showing and hiding.
 */
using System;

namespace CalveVel.View.Popups {
  public enum StateWindow {
    BeforeShow,
    AfterShow,
    BeforeHide,
    AfterHide
  }
  public interface IPopup {
    bool Showed { get; }
    void Show();
    void ShowAsync(Action<IPopup> callback);
    void Hide();
	void HideAsync( Action<IPopup> callback);
	}

}
