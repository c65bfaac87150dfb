/*
 * Drives a level built by Level.Build from the two command-line numbers, using lines read from
 * standard input until input ends. A line can run frames with keys held, set the craft's height,
 * or send a trigger or collision message with a tag. After each known line a status line is
 * printed, and unknown lines are echoed and skipped.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays a level from typed commands: dotnet run --project example -- LEVEL JETSKI
/// </summary>
public static class Program {

	static readonly string[][] touches = {
		new[] { "trigger", "OnTriggerEnter" }, new[] { "leave", "OnTriggerExit" },
		new[] { "hit", "OnCollisionEnter" }, new[] { "part", "OnCollisionExit" },
	};

	public static void Main(string[] args) {
		// Invariant culture makes float.TryParse accept "2.5" and makes the status line print dots
		// whatever the machine's locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		var craft = Level.Build(int.Parse(args[0]), int.Parse(args[1]));
		Status(craft);
		string line;
		while ((line = Console.ReadLine()) != null) {
			var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			var known = false;
			if (words.Length == 3 && words[0] == "keys" && int.TryParse(words[2], out var frames)) {
				// "-" stands for no key, so "keys - 50" runs 50 untouched frames; otherwise each
				// letter of the word is held, as "wd" holds w and d.
				Input.held = words[1] == "-" ? "" : words[1];
				for (int i = 0; i < frames; i++) {
					Engine.Frame();
				}
				// Keys are released after the run, so a later lift or touch sees none held.
				Input.held = "";
				known = true;
			} else if (words.Length == 2 && words[0] == "lift" && float.TryParse(words[1], out var height)) {
				var p = craft.transform.position;
				craft.transform.position = new Vector3(p.x, height, p.z);
				known = true;
			}
			// Only two-word lines can match here, e.g. "hit Dead" sends OnCollisionEnter with the
			// tag Dead.
			foreach (var touch in touches) {
				if (words.Length == 2 && words[0] == touch[0]) {
					Level.Touch(touch[1], words[1]);
					known = true;
				}
			}
			if (!known) {
				Console.WriteLine("not known: " + line);
				continue;
			}
			Status(craft);
		}
	}

	static void Status(JetSki_Controller craft) {
		var ui = (UIController)UnityEngine.Object.FindObjectOfType(typeof(UIController));
		var camera = GameObject.Find("Main Camera").GetComponent<SU_CameraFollow>();
		var p = craft.transform.position;
		var pitch = craft.jetskiMesh.transform.localEulerAngles.x;
		// Euler x comes back in 0..360, so pitch is folded to -180..180: 350 prints as -10.0.
		Console.WriteLine($"t={Time.time:0.00} pos=({p.x:0.00},{p.y:0.00},{p.z:0.00}) speed={craft.rigidbody.velocity.magnitude:0.00}"
			+ $" pitch={(pitch > 180 ? pitch - 360 : pitch):0.0} jetSkiSpeed={craft.jetSkiSpeed} drag={craft.rigidbody.drag}"
			+ $" stunts={GameObject.Find("GameManager").GetComponent<GameManager_CS>().stuntCount} text={ui.StuntCount.GetComponent<Text>().text}"
			+ $" crash={craft.crash} engine={(GameObject.Find("Engine").GetComponent<AudioSource>().isPlaying ? "on" : "off")}"
			+ $" camera={camera.followMode} chase={camera.chaseHeight} drops={ui.waterDrops.GetComponent<Image>().alpha}"
			+ $" flags={GameObject.FindGameObjectsWithTag("Flag").Length} complete={ui.levelCompletePanel.activeSelf}"
			+ $" failed={ui.levelFailedPanel.activeSelf} control={ui.allowControl} unlocked={PlayerPrefs.GetInt("LevelsUnlocked")}");
	}
}
