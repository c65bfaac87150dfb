using UnityEngine;
using System.Collections;

/// <summary>
/// Holds the in-game UI that GameManager_CS and JetSki_Controller switch: the stunt count, the end
/// panels, the water drops, and whether the player may still drive.
/// </summary>
public class UIController : MonoBehaviour {

	public GameObject StuntCount;
	public GameObject levelCompletePanel;
	public GameObject levelFailedPanel;
	public GameObject UI_PauseButt;
	public GameObject UIJoysticks;
	public GameObject UIClock;
	public GameObject inGameUI;
	public GameObject waterDrops;

	// The level complete and level failed panels turn this off.
	public bool allowControl = true;
}
