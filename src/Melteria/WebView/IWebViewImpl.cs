/*
 * Declares a platform web view with init and deinit, layout by margins or by frame, visibility,
 * and URL loading.
 */
using Melteria.XsfClient;

namespace Melteria.WebView
{
	public interface IWebViewImpl
	{
		void Init();
		void DeInit();
		void SetMargins(int left, int top, int right, int bottom);
        void SetFrame(int x, int y, int width, int height);
        void SetVisibility(bool v);
        void LoadURL(string url);
	}
}
