/*
 * Drives the eagle's round loop. From the nest it flies waypoints to the observer and starts the
 * accuracy meter. When the meter reports a score, it swoops to the attack point, returns, flies
 * waypoints back to the nest and adds that score to the pumpkin. GoToObserver repeats the loop
 * until the pumpkin reports it is finished, and then the end menu is shown. The string ids passed
 * to the switchers must match their configured entries, or the target is left unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class Eagle : MonoBehaviour
{
    [SerializeField] private FollowWaypoints followWaypoints;
    [SerializeField] private Waypoints toObserverWaypoints;
    [SerializeField] private Waypoints toNestWaypoints;
    
    [SerializeField] private FollowTarget followTarget;
    [SerializeField] private FollowTargetSwitcher followTargetSwitcher;
    [SerializeField] private FollowTargetSwitcher cameraFollowTargetSwitcher;
    
    [SerializeField] private Transform attackPos;
    [SerializeField] private Transform observerPosition;
    
    [SerializeField] private AccuracyMeter accuracyMeter;
    
    [SerializeField] private GameObject meatObject;

    [SerializeField] private ParticleSystem bloodDropsParticles;

    [SerializeField] private PrometheusShake prometheusShake;

    [SerializeField] private Transform nestPosition;
    [SerializeField] private ParticleSystem meatToPumpkinParticles;
    /// <summary>
    /// Holds the meter score from Attack until the meat is dropped at the nest.
    /// </summary>
    private float pointsThisRound = 30f;
    [SerializeField] private Pumpkin pumpkin;

    [SerializeField] private GameObject endGameMenu;

    private void Start()
    {
        SoundtrackScript.Instance.SetStage("menu");
        endGameMenu.SetActive(false);
        transform.position = nestPosition.position;
        meatObject.SetActive(false);
        cameraFollowTargetSwitcher.ChangeTarget("menu");
        followTargetSwitcher.ChangeTarget("nest");
        followTarget.enabled = true;
    }
    
    public void GoToObserver()
    {
        SoundtrackScript.Instance.SetStage("flying");
        followTargetSwitcher.ChangeTarget("eagle");
        followTarget.enabled = false;
        cameraFollowTargetSwitcher.ChangeTarget("eagle");
        followWaypoints.SetWaypointsAndGo(toObserverWaypoints);
    }

    public void GotToObserver()
    {
        SoundtrackScript.Instance.SetStage("observing");
        followWaypoints.enabled = false;
        followTarget.enabled = true;
        followTargetSwitcher.ChangeTarget("observer");
        accuracyMeter.StartMeter();
    }

    public void Attack(float dmg)
    {
        pointsThisRound = dmg;
        StartCoroutine(AttackCoroutine());
    }

    private IEnumerator AttackCoroutine()
    {
        followTarget.enabled = false;
        // A lerp factor of dt·20 closes a share of the remaining gap each frame. The loop exits
        // once the squared distance drops to 0.5, about 0.71 units.
        while ((transform.position - attackPos.position).sqrMagnitude > 0.5f)
        {
            transform.position = Vector3.Lerp(transform.position, attackPos.position, Time.deltaTime * 20);
            yield return new WaitForEndOfFrame();
        }
        meatObject.SetActive(true);
        bloodDropsParticles.Play();
        prometheusShake.Shake();
        // The integer Random.Range excludes its upper bound, so one of seven sounds, uh0 to uh6,
        // is picked.
        SoundsScript.Instance.PlaySound("uh" + Random.Range(0, 7));
        while ((transform.position - observerPosition.position).sqrMagnitude > 0.5f)
        {
            transform.position = Vector3.Lerp(transform.position, observerPosition.position, Time.deltaTime * 7);
            yield return new WaitForEndOfFrame();
        }
        followTarget.enabled = true;
        yield return new WaitForSeconds(1f);
        LeaveObserver();
    }

    public void LeaveObserver()
    {
        SoundtrackScript.Instance.SetStage("flying");
        followWaypoints.enabled = true;
        followWaypoints.SetWaypointsAndGo(toNestWaypoints);
        followTargetSwitcher.ChangeTarget("eagle");
        // GotToNest removes this listener, so it fires once per trip and does not pile up over
        // rounds.
        followWaypoints.onWaypointsFinished.AddListener(GotToNest);
    }

    public void GotToNest()
    {
        followTargetSwitcher.ChangeTarget("nest");
        followTarget.enabled = true;
        cameraFollowTargetSwitcher.ChangeTarget("nest");
        followWaypoints.onWaypointsFinished.RemoveListener(GotToNest);
        StartCoroutine(AtNestStartDroppingMeat());
    }

    private IEnumerator AtNestStartDroppingMeat()
    {
        yield return new WaitForSeconds(1.3f);
        meatObject.SetActive(false);
        meatToPumpkinParticles.Play();
        SoundsScript.Instance.PlaySound("building");
        pumpkin.AddScore(pointsThisRound);
        yield return new WaitForSeconds(2f);
        // This check runs after AddScore, so the last round's score counts toward finishing.
        if (pumpkin.IsFinished())
        {
            cameraFollowTargetSwitcher.ChangeTarget("menu");
            endGameMenu.SetActive(true);
            SoundtrackScript.Instance.SetStage("menu");
        }
        else
        {
            GoToObserver();
        }
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void WhoIsPrometheusClicked()
    {
        Application.OpenURL("https://en.wikipedia.org/wiki/Prometheus");
    }
}
