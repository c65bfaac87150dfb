/*
 * Spawns the player's chosen jet ski when the scene loads, saves the highest unlocked scene index
 * in PlayerPrefs, and ends the level. In stunt scenes, Update shows the stunt count and starts
 * LevelComplete when the target is reached. The jet ski's controller also starts LevelComplete or
 * LevelFailed on this component by name. Both end coroutines stop the engine audio, wait 2
 * seconds, swap the in-game UI for a result panel and clear allowControl. The missionComplete flag
 * stops a finished level from completing twice or failing afterwards.
 */
using UnityEngine;
using System.Collections;

public class GameManager_CS : MonoBehaviour {

	public int JetSki_selected;
	public Vector3 spawnPosition;
	public GameObject[] allJetskis;

	public GameObject canvas;
	public int stuntCount;
	public GameObject UiController;
	public bool missionComplete;
	public GameObject  engineSound;
	public int maxUnlockedLevels;

	public float spawnAngle;
	void Start () {
		canvas.SetActive (true);
		stuntCount = 0;
		missionComplete = false;

		// GetInt returns 0 when the key is missing, so on a first run any scene index above 0 is
		// saved as unlocked.
		maxUnlockedLevels= PlayerPrefs.GetInt ("LevelsUnlocked");
		if (Application.loadedLevel>maxUnlockedLevels) {
			PlayerPrefs.SetInt ("LevelsUnlocked", Application.loadedLevel);
		}

		engineSound = GameObject.Find ("Engine");
	}
	/// <summary>
	/// Awake runs before Start, so the jet ski is spawned before Start looks up the "Engine"
	/// object.
	/// </summary>
	void Awake () {
		// A missing key reads 0, which selects the first entry of allJetskis. The stored value
		// must be a valid index into that array.
		JetSki_selected = PlayerPrefs.GetInt ("LoadJetSki");
		Debug.Log (JetSki_selected);
		LoadJetSki (JetSki_selected);
	}
	void Update () { 

		// Scenes 6 and 7 need 7 stunts and scenes 9 and 10 need 8. The coroutine starts once, on the
		// first frame the count sits at the target.
		if (Application.loadedLevel == 6 || Application.loadedLevel == 7) {
			UiController.GetComponent<UIController>().StuntCount.GetComponent<UnityEngine.UI.Text>().text = stuntCount.ToString()+"/7";
			if (stuntCount == 7 && !missionComplete) {
				StartCoroutine ("LevelComplete");
			}

		}

		if (Application.loadedLevel == 9 || Application.loadedLevel == 10) {
			UiController.GetComponent<UIController>().StuntCount.GetComponent<UnityEngine.UI.Text>().text = stuntCount.ToString()+"/8";
			if (stuntCount == 8 && !missionComplete) {
				StartCoroutine ("LevelComplete");
			}
		}
	}

	void LoadJetSki(int loadJetNo) {

		// Only the yaw comes from spawnAngle; pitch and roll start at zero.
		var chosenJet = Instantiate (allJetskis[loadJetNo], spawnPosition, Quaternion.Euler(0f, spawnAngle, 0f)) as GameObject;
		chosenJet.GetComponent<JetSki_Controller>().enabled = true;
		Debug.Log ("Load Jet" + loadJetNo);
	
	}

	/// <summary>
	/// Unlocks the next scene index unless a later one is already unlocked, and waits 2 seconds
	/// before swapping the in-game UI for the complete panel and an interstitial.
	/// </summary>
	IEnumerator LevelComplete() {
		// Set before the wait so that Update's check does not start the coroutine again on later
		// frames while the count stays at the target.
		missionComplete = true;
		engineSound.GetComponent<AudioSource>().Stop ();
		// Compares against the value read in Start. For example, finishing scene 6 with 6 stored
		// saves 7.
		if (Application.loadedLevel + 1 > maxUnlockedLevels) {
			PlayerPrefs.SetInt ("LevelsUnlocked", Application.loadedLevel + 1);
		}
		yield return new WaitForSeconds (2f);
		UiController.GetComponent<UIController>().levelCompletePanel.SetActive(true);
		UiController.GetComponent<UIController> ().allowControl = false;
		UiController.GetComponent<UIController> ().UI_PauseButt.SetActive (false);
		UiController.GetComponent<UIController> ().UIJoysticks.SetActive (false);
		UiController.GetComponent<UIController> ().UIClock.SetActive (false);
		UiController.GetComponent<UIController> ().inGameUI.SetActive (false);
		UiController.GetComponent<UIController> ().levelFailedPanel.SetActive (false);
		GssAdSdk.MelrovikAds.getInterestitial ("GamePlay");
		
	}

	IEnumerator LevelFailed() {
		// Does nothing once the level is complete, so a crash after finishing cannot show the
		// failed panel.
		if (!missionComplete) {
			engineSound.GetComponent<AudioSource>().Stop ();
			yield return new WaitForSeconds (2f);
			UiController.GetComponent<UIController> ().UIJoysticks.SetActive (false);
			UiController.GetComponent<UIController> ().allowControl = false;
			UiController.GetComponent<UIController> ().levelFailedPanel.SetActive (true);
			UiController.GetComponent<UIController> ().levelCompletePanel.SetActive (false);
			UiController.GetComponent<UIController> ().UI_PauseButt.SetActive (false);
			UiController.GetComponent<UIController> ().UIClock.SetActive (false);
			UiController.GetComponent<UIController> ().inGameUI.SetActive (false);
			GssAdSdk.MelrovikAds.getInterestitial ("GamePlay");
		}
	}


}
