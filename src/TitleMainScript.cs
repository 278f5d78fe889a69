/*
 * The title screen shows a localized prompt, opens the title gate, and after the gate disappears
 * sends the first touch to the Mode scene behind a closing gate.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TitleMainScript : MonoBehaviour {

    public GameObject modeGatePrefab;
    public GameObject loadingLogo;
    private GateController modeGate;
    public Text clickto;
    /// <summary>
    /// Off until the title gate is gone, then off again after the first touch so it cannot start a
    /// second scene load.
    /// </summary>
    public bool interactable;
    public AudioSource titleBgm;
    public AudioClip startSfx;

	// Use this for initialization
	void Start ()
    {
        clickto.text = DataManager.LocaleString("clicktostart");
        // Opens the gate that is already in the scene; WaitUntilGateDisappeared then waits for it
        // to go away.
        GameObject.Find("TitleGate(Clone)").GetComponent<TitleGateController>().StartState(2);
        interactable = false;
        StartCoroutine(WaitUntilGateDisappeared());
	}
	
	// Update is called once per frame
	void Update () {
	    if(interactable)
        {
            if(CrossPlatformInput.TouchDown(0))
            {
                interactable = false;
                StartCoroutine(LoadModeScene());
            }
        }
	}

    private IEnumerator LoadModeScene()
    {
        titleBgm.Stop();
        base.GetComponent<AudioSource>().PlayOneShot(startSfx);
        modeGate = (Instantiate(modeGatePrefab, Vector3.zero,
            Quaternion.identity) as GameObject).GetComponent<GateController>();
        modeGate.SetName(DataManager.LocaleString("modeselect"));
        modeGate.StartState(1);
        // The Mode scene loads only once the gate has fully closed over the title screen.
        while (!modeGate.shut)
            yield return null;
        Instantiate(loadingLogo, new Vector3(3.6f, -2f), Quaternion.identity);
        SceneManager.LoadSceneAsync("Mode");
    }

    private IEnumerator WaitUntilGateDisappeared()
    {
        while (GameObject.Find("TitleGate(Clone)") != null)
            yield return null;
        interactable = true;
    }
}
