/*
 * Copies one sortingOrder value onto the Renderer of this object and of every descendant, walked
 * depth-first by recursion once at Start. Objects without a Renderer are skipped, but their
 * children are still visited.
 */
using UnityEngine;

public class SortingOrder : MonoBehaviour {

    public int sortingOrder;
    public bool update;
	// Use this for initialization
	void Start () {
        var component = GetComponent<Renderer>();
        if(component != null)
        {
            component.sortingOrder = sortingOrder;
        }
        SetAllChildren(transform);
    }

    private void SetAllChildren(Transform _transform)
    {
        foreach (Transform child in _transform)
        {
            var component = child.GetComponent<Renderer>();
            if (component != null)
            {
                component.sortingOrder = sortingOrder;
            }
            SetAllChildren(child);
        }
    }
}
