/*
 * One segment of the aiming sight: a tiled sprite plus a rainbow mask that Init hides. SetMaskZ
 * stores a depth and places both children at it. ResetSegment restores those positions and
 * deactivates the segment, but only if the segment is active.
 */
using UnityEngine;

namespace BubbleBirds5.Game
{
	public class GameSightSegment : MonoBehaviour 
	{
	    public tk2dTiledSprite SightSprite;
	    public GameObject RainbowMask;
	    public GameObject SightContainer;

	    private int _zIndex;
        
        public void Init()
        {
            RainbowMask.transform.localScale = new Vector3(GameConsts.SightSpriteWidth, GameConsts.SightSpriteWidth*10, 1);
            RainbowMask.SetActive(false);
        }

        public void SetMaskZ(int zIndex)
        {
            _zIndex = zIndex;

            SetInitPositions();
        }

        private void SetInitPositions()
        {
            SightSprite.transform.localPosition = new Vector3(0, 0, _zIndex);
            // Five widths down, which is half of the ten-width height that Init gives the mask.
            RainbowMask.transform.localPosition = new Vector3(0, -1*GameConsts.SightSpriteWidth*5, _zIndex);
        }

        public void ResetSegment()
	    {
	        if (gameObject.activeInHierarchy)
	        {
	            SetInitPositions();
	            gameObject.SetActive(false);
	        }
	    }
	}
}
