using UnityEngine;
using UnityEngine.Events;

public class TriggerActionWithTriggerCollider : MonoBehaviour
{
    public UnityEvent actionOnEnter;
    public UnityEvent actionOnExit;
    public string tagToMatch = "";

    private void OnTriggerEnter(Collider collision)
    {
        // An empty tag matches everything; otherwise the tag is read from the collider's attached
        // rigidbody object, or from the collider's own object when it has no rigidbody.
        if (string.IsNullOrEmpty(tagToMatch) || (collision.attachedRigidbody ? collision.attachedRigidbody.gameObject : collision.gameObject).CompareTag(tagToMatch))
        {
            actionOnEnter.Invoke();
        }
    }

    private void OnTriggerExit(Collider collision)
    {
        if (string.IsNullOrEmpty(tagToMatch) || (collision.attachedRigidbody ? collision.attachedRigidbody.gameObject : collision.gameObject).CompareTag(tagToMatch))
        {
            actionOnExit.Invoke();
        }
    }
}
