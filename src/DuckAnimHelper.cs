/*
 * When an animator state exits, the method named by the serialized field is called on the
 * animator's GameObject.
 */
using UnityEngine;

public class DuckAnimHelper : StateMachineBehaviour
{
  [SerializeField]
  private string _callMethodOnEndAnim = string.Empty;

  public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
  {
    // An empty name means no message is sent.
    if (!string.IsNullOrEmpty(this._callMethodOnEndAnim))
      animator.SendMessage(this._callMethodOnEndAnim);
  }
}
