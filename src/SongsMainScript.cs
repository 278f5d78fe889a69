/*
 * Starts the song menu scene: sets the shared offScreen position, calls StartState(2) on the
 * existing Gate(Clone) object's GateController, and activates only the song list, hiding
 * filter/sort and statistics.
 */
using UnityEngine;

public class SongsMainScript : MonoBehaviour
{
    public SongsInterfaceScript songsInterface;
    public FilterSortInterfaceScript filterSortInterface;
    public StatisticsInterfaceScript statisticsInterface;

    public static Vector3 offScreen;

    void Start()
    {
        offScreen = new Vector3(-10, 0);

        GameObject.Find("Gate(Clone)").GetComponent<GateController>().StartState(2);

        songsInterface.gameObject.SetActive(true);
    	filterSortInterface.gameObject.SetActive(false);
        statisticsInterface.gameObject.SetActive(false);
    }
}
