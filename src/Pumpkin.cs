/*
 * Reveals a pumpkin's child pieces from bottom to top as a completion percentage rises. At Start
 * each child gets a height score from its mesh, and the children are reordered by that score.
 * Every frame, child i is active only when (i + 1) / childCount is at most completion / 100.
 * AddScore plays particles and adds its amount to completion over several physics steps.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Pumpkin : MonoBehaviour
{
    [Range(0, 100)]
    [SerializeField] private float completion;

    [SerializeField] ParticleSystem addMeatParticles;

    private class ChildScore
    {
        public Transform child;
        public float score;

        public ChildScore(Transform t)
        {
            child = t;
            
            MeshFilter mf = child.GetComponent<MeshFilter>();

            if (mf)
            {
                List<int> triangles = mf.sharedMesh.triangles.ToList();
                List<Vector3> verts = new List<Vector3>();

                foreach (var v in triangles)
                {
                    verts.Add(mf.sharedMesh.vertices[v]);
                }

                verts = verts.OrderBy(v => v.y).ToList();

                // The score is the height three quarters of the way through the sorted corner
                // heights, with each vertex counted once per use in the triangle list. Children
                // without a MeshFilter keep a score of 0 and sort first.
                score = verts[verts.Count * 3 / 4].y;
            }
        }
    }

    private List<ChildScore> children = new List<ChildScore>();

    private void Start()
    {
        OrderChildren();
    }

    private void OrderChildren()
    {
        foreach (Transform t in transform)
        {
            children.Add(new ChildScore(t));
        }

        children = children.OrderBy(t => t.score).ToList();

        for (int i = 0; i < children.Count; i++)
        {
            // Sibling order now follows the score, which UpdateChildrenVisibility relies on.
            children[i].child.SetSiblingIndex(i);
        }
    }

    private void Update ()
    {
        UpdateChildrenVisibility();
    }

    public void UpdateChildrenVisibility ()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            // Example: with 4 children and completion 50, children 0 and 1 (0.25 and 0.5) are
            // shown and children 2 and 3 are hidden.
            transform.GetChild(i).gameObject.SetActive(((float)(i + 1) / transform.childCount <= completion / 100));
        }
    }

    public void AddScore(float f)
    {
        addMeatParticles.Play();
        StartCoroutine(AddScoreCoroutine(f));
    }

    private IEnumerator AddScoreCoroutine(float f)
    {
        while (f > 0)
        {
            // The integer overload of Random.Range gives 0 to 3, so completion rises by at most 3
            // per fixed step, and some steps add nothing.
            float step = Mathf.Min(f, Random.Range(0, 4));
            completion += step;
            f -= step;
            yield return new WaitForFixedUpdate();
        }
    }

    public bool IsFinished ()
    {
        return completion >= 100;
    }
}
