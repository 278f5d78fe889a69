using UnityEngine;

public class GaugeController : MonoBehaviour {

	public GameObject left, right;
	// Use this for initialization
	void Start () {
		
	}

	/// <summary>
	/// Moves both halves apart symmetrically; the value is clamped to 0..10000, so 10000 gives an
	/// offset of about 4.66 units per side.
	/// </summary>
	public void SetValue(int value) {
		int tempValue = value;
		if (value < 0)
			tempValue = 0;
		if (value > 10000)
			tempValue = 10000;
		Vector3 tempVector = new Vector3(0.00046648f * tempValue, 0f);

		left.transform.localPosition = -tempVector;
		right.transform.localPosition = tempVector;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
