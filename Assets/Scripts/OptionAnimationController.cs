/*
 * Fades Animator layer 1 in or out over a given time, starting from its current weight so a fade
 * that was cut short resumes partway. The Animator is fetched in Start, so fades must begin after
 * it.
 */
using UnityEngine;
using System.Collections;

public class OptionAnimationController : MonoBehaviour
{
    Animator animator;

    void Start()
    {
        animator = GetComponent<Animator>();
    }

    private void StopEnablers()
    {
        // Cancels every coroutine on this component, so an enable and a disable fade stop fighting
        // over the layer weight.
        StopAllCoroutines();
    }

    private IEnumerator EnableIdle(float time)
    {
        Debug.Log("EnableIdle");
        animator.Play("Idle", 1);

        float weight = animator.GetLayerWeight(1);

        if (time <= 0)
        {
            animator.SetLayerWeight(1, 1.0f);
            yield break;
        }

        // Starting t at weight * time keeps the remaining duration proportional; e.g. weight 0.5
        // and time 2 give t = 1, so the layer reaches 1 after about one more second.
        float t = weight * time;
        while (weight < 1.0f)
        {
            weight = Mathf.Clamp01(t / time);
            animator.SetLayerWeight(1, weight);
            t += Time.deltaTime;
            yield return null;
        }
    }

    private IEnumerator DisableIdle(float time)
    {
        float weight = animator.GetLayerWeight(1);
        
        if (time <= 0)
        {
            animator.SetLayerWeight(1, 0.0f);
            yield break;
        }

        // The mirror of the enable fade: weight 0.25 and time 2 give t = 1.5, leaving about half a
        // second to reach 0.
        float t = (1 - weight) * time;
        while (weight > 0.0f)
        {
            weight = Mathf.Clamp01(1 - t / time);
            animator.SetLayerWeight(1, weight);
            t += Time.deltaTime;
            yield return null;
        }
    }
}
