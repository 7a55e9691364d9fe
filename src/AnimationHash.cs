using UnityEngine;

/// <summary>The Animator hashes of the player's animation parameters.</summary>
public class AnimationHash : MonoBehaviour {

    public int Speed { get; } = Animator.StringToHash("Speed");
    public int Dead { get; } = Animator.StringToHash("Dead");
    public int TurnAngle { get; } = Animator.StringToHash("TurnAngle");
    public int Attack { get; } = Animator.StringToHash("Attack");
}
