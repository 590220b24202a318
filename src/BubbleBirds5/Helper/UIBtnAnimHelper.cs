using UnityEngine;

namespace BubbleBirds5.Helper
{
    /// <summary>
    /// The button animation that CollectionView switches on and off through enabled.
    /// </summary>
    public class UIBtnAnimHelper : MonoBehaviour
    {
    }
}
