using UnityEngine;

/// <summary>
/// Sets the animator's "speed" parameter to a random value on each state entry.
/// </summary>
public class AnimationRandomSpeed : StateMachineBehaviour
{
    public float minSpeed;
    public float maxSpeed;
    private float speed;

    private void Awake()
    {
        // Range between minSpeed and maxSpeed; StateMachineBehaviour gets no per-frame Update
        // call, so each state entry rolls a new value.
        speed = Random.Range(minSpeed, maxSpeed);
    }

    void Update()
    {
        speed = Random.Range(minSpeed, maxSpeed);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        speed = Random.Range(minSpeed, maxSpeed);
        animator.SetFloat("speed", speed);
    }
}
