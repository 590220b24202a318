/*
 * Opens the URL held in the serialized link when OnClick runs.
 */
using UnityEngine;

public class LinkLabel : MonoBehaviour
{
    [SerializeField] private string _link;

    public void OnClick()
    {
        Application.OpenURL(_link);
    }
}
