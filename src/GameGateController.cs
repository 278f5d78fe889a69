using UnityEngine.UI;

/// <summary>
/// The gate before play, showing the song's name and artist: StartState and shut as GateController.
/// </summary>
public class GameGateController : GateController {

	public Text songName;
	public Text artist;

	public void SetSongName(string name, string artist) {
		songName.text = name;
		this.artist.text = artist;
	}
}
