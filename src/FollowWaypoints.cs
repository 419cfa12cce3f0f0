/*
 * Flies this object along a Waypoints path. It accelerates up to maxSpeed, steers toward the
 * current point and moves to the next one within 5 units. After the last point it raises
 * onWaypointsFinished and brakes to a stop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class FollowWaypoints : MonoBehaviour
{
    [SerializeField] private float maxSpeed = 5f;
    [SerializeField] private float acceleration = 3f;

    private int nowPoint;
    private float currSpeed;
    [SerializeField] private Waypoints waypoints;
    /// <summary>
    /// Vector3.zero marks that there is no active target, and Update then only decelerates.
    /// </summary>
    private Vector3 nowTarget;

    public UnityEvent onWaypointsFinished;

    private void Start()
    {
        GetCurrentTarget();
    }

    private void Update()
    {
        if (nowTarget != Vector3.zero && waypoints)
        {
            currSpeed += acceleration * Time.deltaTime;
            currSpeed = Mathf.Clamp(currSpeed, 0f, maxSpeed);
            
            if (Vector3.Distance(transform.position, nowTarget) < 5f)
            {
                nowPoint++;
                GetCurrentTarget();
            }
            
            // The object turns toward the target at a rate of dt·2 and moves along its own facing,
            // so the path curves rather than heading straight at the point.
            transform.rotation = Quaternion.Slerp(transform.rotation, 
                Quaternion.LookRotation(nowTarget - transform.position), Time.deltaTime * 2);
            transform.position += transform.forward * Time.deltaTime * currSpeed;
        }
        else
        {
            currSpeed -= acceleration * Time.deltaTime;
            currSpeed = Mathf.Clamp(currSpeed, 0f, maxSpeed);
        }
    }

    private void GetCurrentTarget()
    {
        if (waypoints)
        {
            List<Vector3> points = waypoints.GetPoints();
            if (nowPoint >= points.Count)
            {
                // The target and index are reset before the event fires, so a listener can call
                // SetWaypointsAndGo to start a new path cleanly.
                nowTarget = Vector3.zero;
                nowPoint = 0;
                onWaypointsFinished?.Invoke();
                return;
            }
            nowTarget = points[nowPoint % points.Count];
        }
    }

    public void SetWaypointsAndGo(Waypoints w)
    {
        waypoints = w;
        nowPoint = 0;
        GetCurrentTarget();
    }
}
