/*
 * Maps string ids to transforms and points the linked FollowTarget at the one named in
 * ChangeTarget.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FollowTargetSwitcher : MonoBehaviour
{
    [SerializeField] private FollowTarget followTarget;
    [SerializeField] private List<TargetId> targets;
    
    [System.Serializable]
    public class TargetId
    {
        public string id;
        public Transform target;
    }

    public void ChangeTarget(string id)
    {
        // An unknown id leaves the current target unchanged, and duplicate ids resolve to the
        // first entry.
        if (targets.Exists(t => t.id == id))
        {
            followTarget.target = targets.Where(t => t.id == id).FirstOrDefault().target;
        }
    }
}
