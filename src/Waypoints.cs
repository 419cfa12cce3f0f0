/*
 * Holds a path as the world positions of this object's children, in sibling order or reversed. In
 * the editor it draws the path and colors the points from green at the start of the walking order
 * to red at its end.
 */
using System.Collections.Generic;
using UnityEngine;

public class Waypoints : MonoBehaviour
{
    [SerializeField] bool reversed;

    void OnDrawGizmosSelected()
    {
        for (int i = 0; i < transform.childCount - 1; i++)
        {
            Gizmos.DrawLine(transform.GetChild(i).position, transform.GetChild(i + 1).position);
        }

        for (int i = 0; i < transform.childCount; i++)
        {
            // With a single child, no color is set here and the current gizmo color is used.
            // Example: with 5 children, point 2 is halfway between the start and end colors.
            if (transform.childCount > 1 && !reversed)
            {
                Gizmos.color = Color.Lerp(Color.green, Color.red, (float)i / (transform.childCount - 1));
            }

            if (transform.childCount > 1 && reversed)
            {
                Gizmos.color = Color.Lerp(Color.red, Color.green, (float)i / (transform.childCount - 1));
            }

            Gizmos.DrawSphere(transform.GetChild(i).position, 1);
        }
    }

    public List<Vector3> GetPoints ()
    {
        List<Vector3> points = new List<Vector3>();

        foreach (Transform child in transform)
        {
            points.Add(child.position);
        }

        if (reversed)
        {
            points.Reverse();
        }

        return points;
    }
}
