using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class AnimatorExtensions
{
    /// <summary>
    /// Waits until the played state reaches normalizedTime 1 on the layer it was played on; a
    /// looping state ends after its first pass.
    /// </summary>
    public static IEnumerator PlayAndWait(this Animator a, string anim, int layer = 0, float normalized_time = 0.0f)
    {
        a.Play(anim, layer, normalized_time);
        while (true)
        {
            yield return new WaitForEndOfFrame();

            if (a.GetCurrentAnimatorStateInfo(layer).normalizedTime >= 1)
                break;
        }
    }
}
