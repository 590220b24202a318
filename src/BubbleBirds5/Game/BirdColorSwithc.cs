/*
 * Selects which colored bird variant is visible. Each BirdColorData pairs a Spine animation object
 * with a color. SwithColor activates the entries whose color matches, deactivates all others and
 * returns the match.
 */
using BubbleBirds5.Model.Game;
using BubbleBirds5.SpineAnim;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;

namespace BubbleBirds5.Game
{
    [System.Serializable]
    public  class BirdColorData
    {
        [SerializeField]
        public SkeletonAnimation animation;
        [SerializeField]
        public Model.Game.Birds.Color Color = Model.Game.Birds.Color.Undefined;
        
        private SpineAnimManager _idleAnimManager;
        public SpineAnimManager IdleAnimManager
        {
            get 
            {
                // Cached after the first successful lookup. If the component is missing,
                // GetComponent runs again on every access.
                if (_idleAnimManager == null)
                    _idleAnimManager = animation.GetComponent<SpineAnimManager>();
                return _idleAnimManager; 
            }
        }

        public bool IsActive
        {
            // activeInHierarchy is also false when a parent is inactive, even if this object's own
            // active flag is set.
            get { return animation.gameObject.activeInHierarchy; }
            set { animation.gameObject.SetActive(value); }
        }
    }

    public class BirdColorSwitch : MonoBehaviour
    {
        [SerializeField]
        private List<BirdColorData> _birds = new List<BirdColorData>();


        public BirdColorData SwithColor(Model.Game.Birds.Color color)
        {
            BirdColorData reBird = null;
            foreach (var bird in _birds)
            {
                // If several entries share the color, all of them are activated and the last is
                // returned. With no match every bird is deactivated and null is returned.
                if (bird.Color == color)
                    reBird = bird;
                bird.IsActive = bird.Color == color;
            }
            return reBird;
        }
    }

}
