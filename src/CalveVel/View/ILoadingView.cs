/*
 * Declares a loading view that shows and hides, reports whether it is shown, and holds settable
 * action text.
 */
namespace CalveVel.View {
	public interface ILoadingView {
		bool Showed { get; }
		string CurrentAction { get; set; }

		void Show();
		void Hide();
	}
}
