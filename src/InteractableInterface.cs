/*
 * Base behaviour for a screen that hands control to another: TransitTo closes a named gate,
 * activates the target once the gate is shut, then reopens the gate and deactivates this object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InteractableInterface : MonoBehaviour
{
	public bool interactable;
	public GameObject gatePrefab;
    GateController gate;
    public int transitState;

	void Start()
	{
        transitState = 0;
	}

    public IEnumerator TransitTo(InteractableInterface iface, string gateName)
    {
        transitState = 1;
        interactable = false;

        gate = (Instantiate(gatePrefab, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<GateController>();
        gate.SetName(gateName);
        gate.StartState(1);

        while (!gate.shut) {
            yield return null;
        }

        // transitState reads 1 while the gate closes, 2 once the target is activated, and 0 when
        // done.
        transitState = 2;
        iface.gameObject.SetActive(true);
        yield return null;
        gate.StartState(2);
        transitState = 0;
        gameObject.SetActive(false);
    }
}
