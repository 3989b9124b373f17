/*
 * Animator state behaviour that deactivates the animated GameObject once a listed state completes
 * its first playthrough.
 */
using UnityEngine;

public class DisableAtEnd : StateMachineBehaviour {

    public string[] states;
    public bool disable;

    /// <summary>
    /// Matches the entered state by name; a null states array throws here, and an empty one leaves
    /// disable false.
    /// </summary>
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        disable = false;
        for (int i=0; i<states.Length; i++) {
            if (stateInfo.IsName(states[i])) {
                disable = true;
                break;
            }
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (disable && stateInfo.normalizedTime >= 1) {
            animator.gameObject.SetActive(false);
        }
    }
}
