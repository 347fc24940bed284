using System.Collections;
using UnityEngine;

public static class AnimateHelper
{
    /// <summary>
    /// Coroutine: smooth-steps the object's uniform scale from one size to another in 1/speed
    /// seconds, e.g. speed 4 takes a quarter of a second.
    /// </summary>
    public static IEnumerator SmoothStepGameObjectScale(GameObject target, float from, float to, float speed)
    {
        for (float t = 0f; t < 1f; t += Time.deltaTime * speed)
        {
            float scale = Mathf.SmoothStep(from, to, t);
            target.transform.localScale = new Vector3(scale, scale, scale);
            yield return null;
        }

        target.transform.localScale = new Vector3(to, to, to);
    }
}
