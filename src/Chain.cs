/*
 * Simulates a rope as a Verlet chain drawn by a LineRenderer. Start waits briefly, locks the end
 * points, fills in evenly spaced points between them and links each pair of neighbours with a
 * stick. Each frame, Update integrates gravity and then relaxes the sticks many times. Locked
 * points don't fall but follow the object's movement according to their PositionType, with prevPos
 * holding the last seen transform position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class Chain : MonoBehaviour
{
    [SerializeField] private LineRenderer lr;
    /// <summary>
    /// The list needs at least two entries, because the first and last become the anchors.
    /// </summary>
    [SerializeField] private List<Point> points = new List<Point>();
    
    private List<Stick> sticks = new List<Stick>();

    [SerializeField] private int numOfPointsGenerated = 5;
    [Range(0.8f, 1.5f)]
    [SerializeField] private float elongateGeneratedSticks = 1f;
    [SerializeField] private int numOfIterations = 1000;

    private bool simulationStarted;
    private Vector3 prevPos;
    
    private IEnumerator Start()
    {
        prevPos = transform.position;
        simulationStarted = false;
        // Building waits 0.1 seconds, and until then Update only draws the serialized points.
        yield return new WaitForSeconds(0.1f);
        points[0].locked = true;
        points[points.Count - 1].locked = true;
        
        foreach (var point in points)
        {
            if (point.locked)
            {
                if (point.positionType == Point.PositionType.Local)
                {
                    point.position += transform.position - prevPos;
                }
                else if (point.positionType == Point.PositionType.LocalZero)
                {
                    point.position = point.prevPosition = transform.position;
                }
            }
        }
        
        prevPos = transform.position;
        
        // Generated points are inserted right after the first point, evenly spaced along the
        // straight line to the last one. For example, with 5 generated points and ends 6 units
        // apart, each step is 1 unit.
        for (int i = 1; i <= numOfPointsGenerated; i++)
        {
            Vector3 deltaVec = (points[points.Count - 1].position - points[0].position) / 
                               (numOfPointsGenerated + 1f);
            Vector3 newPos = points[0].position + deltaVec * i;
            
            points.Insert(i, new Point(newPos));
        }

        sticks = new List<Stick>();
        for (int i = 0; i < points.Count - 1; i++)
        {
            // The rest length is the current gap times elongateGeneratedSticks, so values above 1
            // leave the rope slack.
            sticks.Add(new Stick(points[i], points[i + 1], elongateGeneratedSticks));
        }
        Debug.Log(sticks.Count);

        simulationStarted = true;
    }

    private void Update()
    {
        if(simulationStarted)Simulate();
        Draw();
    }

    private void Simulate()
    {
        foreach (var point in points)
        {
            if (!point.locked)
            {
                Vector3 posBefore = point.position;
                // This is the Verlet step: velocity is implied by position minus prevPosition, so
                // no velocity is stored.
                point.position += point.position - point.prevPosition;
                // Gravity is applied as g·dt², the Verlet form of an acceleration.
                point.position += Vector3.down * 9.81f * Time.deltaTime * Time.deltaTime;
                point.prevPosition = posBefore;
            }
            else
            {
                if(point.positionType == Point.PositionType.Local)
                    point.position += transform.position - prevPos;
                else if(point.positionType == Point.PositionType.LocalZero)
                    point.prevPosition = point.position = transform.position;
            }
        }
        
        // prevPos is updated after the anchors move, so the next frame only counts that frame's
        // motion.
        prevPos = transform.position;

        // Fixing one stick can stretch its neighbours, so repeated passes are needed to converge,
        // and numOfIterations trades accuracy for cost.
        for (int it = 0; it < numOfIterations; it++)
        {
            foreach (var stick in sticks)
            {
                Vector3 stickCenter = (stick.pointA.position + stick.pointB.position) / 2;
                Vector3 stickDir = (stick.pointA.position - stick.pointB.position).normalized;
            
                // Only unlocked ends move, each to half the rest length from the centre. With one
                // end locked, the error is halved per pass, and a stick between two locked points
                // is never corrected.
                if (!stick.pointA.locked)
                    stick.pointA.position = stickCenter + stickDir * stick.length / 2;
                if (!stick.pointB.locked)
                    stick.pointB.position = stickCenter - stickDir * stick.length / 2;

            }
        }
    }

    private void Draw()
    {
        lr.positionCount = points.Count;
        for (int i = 0; i < points.Count; i++)
        {
            lr.SetPosition(i, points[i].position);
        }
    }

    private void OnDrawGizmosSelected()
    {
        for (int i = 0; i < points.Count; i++)
        {
            Gizmos.DrawSphere(points[i].position, 0.05f);
        }
    }

    private void OnValidate()
    {
        for (int i = 0; i < points.Count; i++)
        {
            if (points[i].positionType == Point.PositionType.LocalZero)
            {
                points[i].position = transform.position;
            }
        }
    }

    [Serializable]
    public class Point
    {
        public Vector3 position;
        /// <summary>
        /// prevPosition equals position at creation, so a new point starts at rest.
        /// </summary>
        [HideInInspector] public Vector3 prevPosition;
        [HideInInspector] public bool locked;
        public enum PositionType
        {
            /// <summary>
            /// When locked, Global anchors stay fixed in world space, Local ones shift with the
            /// object, and LocalZero ones sit exactly on its position.
            /// </summary>
            Global, Local, LocalZero
        }
        public PositionType positionType;

        public Point(Vector3 pos)
        {
            position = prevPosition = pos;
        }
    }

    public class Stick
    {
        public Point pointA;
        public Point pointB;
        public float length;

        public Stick(Point a, Point b)
        {
            pointA = a;
            pointB = b;
            length = Vector3.Distance(pointA.position, pointB.position);
        }
        
        public Stick(Point a, Point b, float lenMult)
        {
            pointA = a;
            pointB = b;
            length = Vector3.Distance(pointA.position, pointB.position) * lenMult;
        }
    }
}
