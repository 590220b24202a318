/*
 * Holds inspector data for a coming-soon spot on the map. It exposes the planet name, which can be
 * changed at runtime, and the last map control assigned in the inspector.
 */
using UnityEngine;

namespace BubbleBirds5.View.Map
{
	public class CommingsSoonView : MonoBehaviour
	{
		[SerializeField]
		private string _planetName;

		[SerializeField]
		private MapControl _lastMapControl;

		[SerializeField]
		private PortalView _portal;

		public string PlanetName
		{
			get
			{
				return this._planetName;
			}
			set
			{
				this._planetName = value;
			}
		}

		public MapControl LastControl
		{
			get
			{
				return this._lastMapControl;
			}
		}

		public void Save()
		{
		}

		public void Load()
		{
		}
	}
}
