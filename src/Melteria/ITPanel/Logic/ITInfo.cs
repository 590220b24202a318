/*
 * Base class for read-only panel entries: it always reports itself available, asks for an
 * ITInfoView, and writes Label into that view on Init.
 */
using UnityEngine;
using Melteria.ITPanel.View;

namespace Melteria.ITPanel.Logic
{
	public abstract class ITInfo :IITItem
	{
		protected ITInfoView _view;

		#region IITItem implementation

		public virtual System.Type ViewType
		{
			get
			{
				return typeof(ITInfoView);
			}
		}

		protected virtual string Label{ get; set;}

		public bool IsAvaliable
		{
			get{ return true; }
		}

		/// <summary>
		/// The cast yields null for any other view type, and Init then does nothing.
		/// </summary>
		public virtual void Init(IITView view)
		{
			_view = view as ITInfoView;
			if(_view != null)
			{
				_view.SetLabel(Label);
			}
		}

		public virtual void Dispose()
		{
			
		}

		public virtual void OnShow()
		{
			
		}


		#endregion



	}
}
