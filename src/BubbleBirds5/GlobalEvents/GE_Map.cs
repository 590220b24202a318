/*
 * Global map events: toggling a UI blocker for a given sender id, and centring the map on a point,
 * with Speed defaulting to -1.
 */
using UnityEngine;

namespace BubbleBirds5.GlobalEvents
{
    public class GE_Map
    {	
        public sealed class BlockerUIActive : GlobalEvent
        {
            public string idSender;
            public bool active;
        }

        public sealed class CentredMapOnPoint : GlobalEvent
        {
            public Transform Point;
            public bool FastCentred;
            public float Speed = -1;
        }		
    }
}
