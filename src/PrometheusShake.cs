/*
 * Shakes the object around the pose it has at Start. Shake starts a coroutine that, each frame for
 * about one second, picks a random position and rotation offset within the serialized limits. The
 * offset is scaled by a strength that falls from 1 to 0, while Update eases the transform toward
 * the default pose plus the current offset. When strength reaches zero, the offsets are reset so
 * the object settles back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PrometheusShake : MonoBehaviour
{
    /// <summary>
    /// Per-axis limits. Offsets are drawn from the range -limit to limit, so an axis left at zero
    /// never moves.
    /// </summary>
    [SerializeField] private Vector3 maxPosChange = Vector3.zero;

    [SerializeField] private Vector3 maxRotChange = Vector3.zero;

    private Vector3 defPos;
    private Vector3 defRot;

    private Vector3 nowPosChange = Vector3.zero;
    private Vector3 nowRotChange = Vector3.zero;

    private void Start ()
    {
        defPos = transform.position;
        defRot = transform.rotation.eulerAngles;
    }

    private void Update()
    {
        // A lerp factor of deltaTime * 7 follows the target smoothly instead of snapping to it. At
        // 60 fps each frame closes about 12% of the remaining gap.
        transform.position = Vector3.Lerp(transform.position, defPos + nowPosChange, Time.deltaTime * 7);
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(defRot + nowRotChange), Time.deltaTime * 7);
    }

    public void Shake()
    {
        StartCoroutine(ShakeCoroutine());
    }

    private IEnumerator ShakeCoroutine()
    {
        float nowStrength = 1;

        while (nowStrength > 0)
        {
            nowPosChange = new Vector3(Random.Range(-maxPosChange.x, maxPosChange.x), Random.Range(-maxPosChange.y, maxPosChange.y), Random.Range(-maxPosChange.z, maxPosChange.z)) * nowStrength;

            nowRotChange = new Vector3(Random.Range(-maxRotChange.x, maxRotChange.x), Random.Range(-maxRotChange.y, maxRotChange.y), Random.Range(-maxRotChange.z, maxRotChange.z)) * nowStrength;

            // Strength drops by elapsed seconds, so the shake lasts about one second at any frame
            // rate.
            nowStrength -= Time.deltaTime;

            if (nowStrength < 0)
            {
                nowStrength = 0;
                nowRotChange = Vector3.zero;
                nowPosChange = Vector3.zero;
            }

            yield return new WaitForEndOfFrame();
        }
    }
}
