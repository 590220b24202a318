using System;

namespace BubbleBirds5.View.Animation {
    //Base animation. Needs to implements in all animation view objects
    public interface IAnimationViewComponent {
        bool Showed { get;}
        bool Animated { get; }

        /// <summary>
        /// animate defaults to false, and callback and tagObj default to null.
        /// </summary>
        void Show(bool animate = false, Action<object> callback = null, object tagObj = null);
        void Hide(bool animate = false, Action<object> callback = null, object tagObj = null);
    }
}
