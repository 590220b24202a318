// Stand-in for the game's missing UIBtnAnimHelper: the button animation that CollectionView switches on and off through enabled.
using UnityEngine;

namespace BubbleBirds5.Helper
{
    public class UIBtnAnimHelper : MonoBehaviour
    {
    }
}
