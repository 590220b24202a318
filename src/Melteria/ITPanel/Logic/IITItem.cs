/*
 * Declares an item with an availability flag and a view Type. It is initialized with an IITView,
 * told when it is shown, and disposed.
 */
using System;

using Melteria.ITPanel.View;

namespace Melteria.ITPanel.Logic {
	public interface IITItem {
		bool IsAvaliable { get; }
		Type ViewType { get; }

		void Init( IITView view );
		void OnShow();
		void Dispose();
	}
}
