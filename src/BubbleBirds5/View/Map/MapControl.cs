/*
 * Base map point that holds an avatar anchor, active and enabled flags, an attached map element
 * and a serialized ID, all exposed as settable properties.
 */
using BubbleBirds5.Model.Map;
using UnityEngine;

namespace BubbleBirds5.View.Map{
    public class MapControl : MonoBehaviour{
        [SerializeField] protected Transform _myAvatarPoint;

        protected Vector3 _avatarStartPosition;
        protected bool _active;
        protected bool _enabled;
        protected IMapElement _mapElement;

        [SerializeField]
        protected string _id;
        
        public virtual Transform AvatarTransform{
            get { return _myAvatarPoint; }
        }

        public virtual bool Active{
            get { return _active; }
            set { _active = value; }
        }

        public virtual bool Enabled{
            get { return _enabled; }
            set { _enabled = value; }
        }

        public IMapElement MapElement{
            get { return _mapElement; }
            set { _mapElement = value; }
        }

        public string ID{
            get { return _id; }
            set { _id = value; }
        }

        protected void Awake () {
            // Records the avatar anchor's local position once in Awake; without an anchor the
            // start position stays Vector3.zero.
            if (_myAvatarPoint != null) {
                _avatarStartPosition = _myAvatarPoint.localPosition;
            }
        }
    }
}
