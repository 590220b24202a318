/*
 * Web view banner that loads, updates or closes by URL.
 */
namespace Melteria.WebView
{
	public interface IBannerWebView
	{
		void LoadUrl(string url);

		void UpdateContent(string url);

		void Close(string url);
	}
}
