/*
 * Common MonoBehaviour base for every panel entry view; it adds no members.
 */
using UnityEngine;

namespace Melteria.ITPanel.View
{
	public abstract class IITView :MonoBehaviour
	{
	}
}
