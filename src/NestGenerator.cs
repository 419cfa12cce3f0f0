/*
 * Editor-only tool that scatters stick prefabs into a nest whenever inspector values change. It
 * only runs when enabled, a prefab is set and the game is not playing. Children are created up to
 * sticksCount and any extras are disabled. Each active stick is placed in a thin, bowl-like layer
 * resting on the Rocks layer and tilts more outward toward the rim.
 */
using UnityEngine;

public class NestGenerator : MonoBehaviour
{
    [SerializeField] private bool enableGeneration;
    [SerializeField] private int sticksCount = 200;
    [SerializeField] private float nestSize = 1;
    
    [SerializeField] private GameObject stickPrefab;

    private void OnValidate()
    {
        if (!enableGeneration) return;
        if (!stickPrefab) return;
        if (Application.isPlaying) return;

        while (transform.childCount < sticksCount)
        {
            Instantiate(stickPrefab, transform);
        }

        int rockLayer = LayerMask.GetMask("Rocks");

        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (i >= sticksCount)
                child.gameObject.SetActive(false);
            else
            {
                child.gameObject.SetActive(true);
                Vector3 randomPos = Random.insideUnitSphere * nestSize;
                // Dividing the height by ten and taking its absolute value keeps sticks in a thin
                // layer above the centre.
                randomPos.y /= 10;
                randomPos.y = Mathf.Abs(randomPos.y);
                
                // The ray starts 1 unit above the spot and reaches 1 unit below it. Hits 1 unit or
                // more above the nest origin don't lift the stick, though the 0.1 offset still
                // applies.
                if (Physics.Raycast(new Ray(transform.position+randomPos+Vector3.up, Vector3.down), out RaycastHit hit, 2f, rockLayer))
                {
                    if (hit.point.y - transform.position.y < 1)
                    {
                        randomPos.y += hit.point.y - transform.position.y;
                    }
                    randomPos.y += 0.1f;
                }

                // coef grows with distance from the centre to about 0.5 at the rim, so its square
                // caps the extra random height near 0.25 and raises the edges.
                float coef = (randomPos.magnitude / 2) / nestSize;
                randomPos.y += Random.Range(0, coef * coef);
                
                child.transform.position = transform.position + randomPos;

                Vector3 randomDir = new Vector3(Random.Range(-10, 10), Random.Range(-180, 180), Random.Range(0, 90));
                child.transform.localRotation = Quaternion.Euler(randomDir);
                
                Quaternion upRot = Quaternion.LookRotation(child.transform.position - transform.position, Vector3.up);
                // Near the rim, where coef is about 0.5, a stick turns 75% of the way toward
                // facing outward.
                child.transform.rotation = Quaternion.Slerp(child.transform.rotation, upRot, coef * 1.5f);
                child.transform.Rotate(Vector3.up * 90);
            }
        }
    }
}
