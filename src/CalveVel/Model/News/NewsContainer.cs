/*
 * Keeps the news entries parsed from the "answer" array of a JSON reply, and lets callers page
 * through them or filter and drop them by start and finish time.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using System.Linq;

namespace CalveVel.Model.News
{
	public class NewsContainer
	{
		private List<News> _news;

		public int NewsCount
		{
			get { return _news.Count; }
		}

		private NewsContainer()
		{
			_news = new List<News>();
		}

		public static NewsContainer Parse(string str)
		{
			return Parse(JSONObject.Parse(str));
		}

		public static NewsContainer Parse(JSONObject obj)
		{
			NewsContainer newsContainer = new NewsContainer();
			var array = obj.GetArray("answer");
			if (array != null)
			{
				var iCount = array.Length;
				for (int i = 0; i < iCount; i++)
				{
					var news = News.Parse(array[i].Obj);
					newsContainer._news.Add(news);
				}
			}

			return newsContainer;
		}

		public IEnumerable<News> GetAllNews()
		{
			return _news;
		}

		public News[] GetNews(int startIndex, int count)
		{
			// The count is cut at the end of the list: with 10 items, start 8 and count 5, it
			// returns the 2 items at 8 and 9.
			int getCount = ((count + startIndex) >= _news.Count) ? _news.Count - startIndex : count;
			return _news.GetRange(startIndex, getCount).ToArray();
		}

		public IEnumerable<News> GetNewNews(DateTime startTime)
		{
			return _news.FindAll(x => x.Start >= startTime);
		}

		public IEnumerable<News> GetOldNews(DateTime finishTime)
		{
			return _news.FindAll(x => x.Finish <= finishTime);
		}

		public void CleanNewsContainer(DateTime finishTime)
		{
			// FindAll returns a separate list, so removing from _news inside the loop does not
			// disturb the enumeration.
			var oldNews = GetOldNews(finishTime);
			foreach (var news in oldNews)
			{
				_news.Remove(news);
			}
		}
	}
}
