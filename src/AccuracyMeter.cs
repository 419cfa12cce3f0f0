/*
 * Runs a timing minigame. StartMeter shows the meter, and Update then swings the pointer across it
 * every frame. A Space press turns the pointer's distance from the middle into a score, passes it
 * to the Eagle's Attack, and hides the meter one second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AccuracyMeter : MonoBehaviour
{
    [SerializeField] private float speed = 5f;
    [SerializeField] private RectTransform meter;
    [SerializeField] private RectTransform pointer;
    
    private bool started;
    
    private void Start()
    {
        meter.gameObject.SetActive(false);
    }

    public void StartMeter()
    {
        meter.gameObject.SetActive(true);
        started = true;
    }
    
    private void Update()
    {
        if(started)
        {
            // The pointer's x runs from minus to plus half the meter width, because the shaped
            // sine stays within -1 to 1.
            pointer.anchoredPosition = new Vector2(meter.rect.width / 2f * GetSin(Time.time), pointer.anchoredPosition.y);
            if(Input.GetKeyDown(KeyCode.Space))
            {
                // The centre scores 52 and either end scores 0. For example, a shaped sine of 0.5
                // gives (1 - 0.5) * 52 = 26.
                float val = 1f - Mathf.Abs(GetSin(Time.time));
                val *= 52;
                UpdateScore(val);
            }
        }
    }

    private float GetSin(float time)
    {
        float sin = Mathf.Sin(time * speed);
        if (sin == 0) return sin;
        // Raising |sin| to 0.6 keeps the sign but pushes values toward ±1, so the pointer lingers
        // near the ends. For example, 0.5 becomes about 0.66.
        sin = Mathf.Pow(Mathf.Abs(sin), 0.6f) * Mathf.Sign(sin);
        return sin;
    }

    private void UpdateScore(float f)
    {
        // This is cleared first so further key presses in this run are ignored by Update.
        started = false;
        Debug.Log(f);
        
        Eagle eagle = FindObjectOfType<Eagle>();
        eagle.Attack(f);
        StartCoroutine(DisableAfterSeconds(1f));
    }

    private IEnumerator DisableAfterSeconds(float s)
    {
        yield return new WaitForSeconds(s);
        meter.gameObject.SetActive(false);
    }
}
