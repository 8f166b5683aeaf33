using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class AnimatorExtensions
{
    /// <summary>
    /// Waits until the played state reaches normalizedTime 1; it always reads layer 0 whatever
    /// layer was passed, and a looping state ends after its first pass.
    /// </summary>
    public static IEnumerator PlayAndWait(this Animator a, string anim, int layer = 0, float normalized_time = 0.0f)
    {
        a.Play(anim, layer, normalized_time);
        while (true)
        {
            yield return new WaitForEndOfFrame();

            if (a.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
                break;
        }
    }
}
