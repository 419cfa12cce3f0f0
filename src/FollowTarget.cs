/*
 * Each frame, eases this object toward the target's position and rotation, and does nothing while
 * no target is set.
 */
using UnityEngine;

public class FollowTarget : MonoBehaviour
{
    public Transform target;

    private void Update()
    {
        if (target)
        {
            transform.position = Vector3.Lerp(transform.position, target.position, Time.deltaTime * 10f);
            transform.rotation = Quaternion.Slerp(transform.rotation, target.rotation, Time.deltaTime * 5f);
        }
    }
}
