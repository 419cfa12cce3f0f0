/*
 * An editor tool that cuts the object's mesh into a set number of pieces made of adjacent
 * triangles and writes each piece to a child object. Split seeds every part with a random
 * triangle. Then, in passes, each part claims one more random remaining triangle that shares an
 * edge with it, until all triangles are claimed or the pass limit is reached. Every piece keeps
 * the whole vertex array but only its own triangles. Ticking the split field in the inspector runs
 * the tool once.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class SplitMesh : MonoBehaviour
{
    /// <summary>
    /// The triangle set being grown. connected holds vertex indices in groups of three, and verts
    /// is the source vertex array used for position checks.
    /// </summary>
    public class Part
    {
        public List<int> connected = new List<int>();
        public Vector3[] verts;

        /// <summary>
        /// A candidate triangle is connected when at least two corners of one stored triangle equal
        /// any of a, b or c. The check runs first by index and then by position, so edges across
        /// split vertices with equal positions also count. Example: stored (0, 1, 2) and candidate
        /// (2, 1, 5) match on corners 1 and 2.
        /// </summary>
        public bool IsConnected (int a, int b, int c)
        {
            int matches = 0;
            
            for (int j = 0; j < connected.Count / 3; j++)
            {
                if (a == connected[j * 3] || b == connected[j * 3] || c == connected[j * 3])
                {
                    matches++;
                }
                if (a == connected[j * 3 + 1] || b == connected[j * 3 + 1] || c == connected[j * 3 + 1])
                {
                    matches++;
                }
                if (a == connected[j * 3 + 2] || b == connected[j * 3 + 2] || c == connected[j * 3 + 2])
                {
                    matches++;
                }

                if (matches >= 2)
                {
                    return true;
                }

                // Matches are counted per stored triangle, so both matching corners must come from
                // the same triangle.
                matches = 0;
            }
            for (int j = 0; j < connected.Count / 3; j++)
            {
                if (verts[a] == verts[connected[j * 3]] || verts[b] == verts[connected[j * 3]] || verts[c] == verts[connected[j * 3]])
                {
                    matches++;
                }
                if (verts[a] == verts[connected[j * 3 + 1]] || verts[b] == verts[connected[j * 3 + 1]] || verts[c] == verts[connected[j * 3 + 1]])
                {
                    matches++;
                }
                if (verts[a] == verts[connected[j * 3 + 2]] || verts[b] == verts[connected[j * 3 + 2]] || verts[c] == verts[connected[j * 3 + 2]])
                {
                    matches++;
                }

                if (matches >= 2)
                {
                    return true;
                }

                matches = 0;
            }

            return false;
        }
    }

    [SerializeField] int splitPiecesCount = 5;
    [SerializeField] Material defaultMaterial;

    /// <summary>
    /// An inspector toggle that acts as a button. It is cleared before Split is called, so each
    /// tick runs the split once.
    /// </summary>
    [SerializeField] bool split = false;

    private void OnValidate()
    {
        if (split)
        {
            split = false;
            Split();
        }
    }

    public void Split ()
    {
        MeshFilter mf = GetComponent<MeshFilter>();

        if (!mf)
        {
            return;
        }

        int[] tris = mf.sharedMesh.triangles;
        List<Part> parts = new List<Part>();

        for (int i = 0; i < splitPiecesCount; i++)
        {
            parts.Add(new Part());
            parts[parts.Count - 1].verts = mf.sharedMesh.vertices;
        }

        List<int> remaining = new List<int>();

        for (int i = 0; i < tris.Length / 3; i++)
        {
            remaining.Add(i);
        }

        int tries = 0;

        // Adds children until there is one per part; existing children are reused, and given below the
        // mesh components they lack.
        while (transform.childCount < parts.Count)
        {
            GameObject newPart = new GameObject("Part", typeof(MeshFilter), typeof(MeshRenderer));
            newPart.transform.parent = transform;
            newPart.transform.localPosition = Vector3.zero;
        }

        do
        {
            foreach (var part in parts)
            {
                // Each part gets up to 1000 random picks per pass but takes at most one triangle,
                // so the parts grow in turn.
                for (int i = 0; i < 1000; i++)
                {
                    if (remaining.Count == 0)
                    {
                        break;
                    }

                    int r = remaining[Random.Range(0, remaining.Count)];

                    // An empty part accepts any triangle, which seeds it at a random spot.
                    if (part.IsConnected(tris[r * 3], tris[r * 3 + 1], tris[r * 3 + 2]) || part.connected.Count == 0)
                    {
                        remaining.Remove(r);
                        part.connected.AddRange(new int[]
                        {
                            tris[r * 3],
                            tris[r * 3 + 1],
                            tris[r * 3 + 2],
                        });
                        break;
                    }
                }

                if (remaining.Count == 0)
                {
                    break;
                }
            }

            if (remaining.Count == 0)
            {
                break;
            }

            // Stops after 1001 passes. Any triangles still unclaimed then appear in no piece.
            tries++;
        } while (tries <= 1000);

        // Only the first splitPiecesCount children are rewritten. Any extra children keep their
        // existing meshes.
        for (int i = 0; i < parts.Count; i++)
        {
            transform.GetChild(i).transform.localPosition = Vector3.zero;
            if (!transform.GetChild(i).GetComponent<MeshFilter>())
            {
                transform.GetChild(i).gameObject.AddComponent<MeshFilter>();
            }
            if (!transform.GetChild(i).GetComponent<MeshRenderer>())
            {
                transform.GetChild(i).gameObject.AddComponent<MeshRenderer>();
            }
            Part part = parts[i];
            Mesh m = new Mesh();
            m.name = "Part";
            // Each piece keeps the full vertex and UV arrays and the index format, so indices from the
            // source triangles stay valid.
            m.indexFormat = mf.sharedMesh.indexFormat;
            m.vertices = mf.sharedMesh.vertices;
            m.triangles = part.connected.ToArray();
            m.uv = mf.sharedMesh.uv;
            m.RecalculateNormals();
            transform.GetChild(i).GetComponent<MeshFilter>().mesh = m;
            transform.GetChild(i).GetComponent<MeshRenderer>().material = defaultMaterial;
        }
    }
}
