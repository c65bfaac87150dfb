using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does what a level scene does in Unity: builds the level's objects in code, with the names and
/// components that the scripts look up, and loads them.
/// </summary>
public static class Level {

	// The craft that GameManager_CS cloned, and a kept-out object that stands for whatever it touches.
	public static JetSki_Controller craft;
	public static GameObject touch;

	static GameObject Add(string name, GameObject parent = null, string tag = "Untagged") {
		var g = new GameObject(name);
		g.tag = tag;
		if (parent != null) {
			g.transform.parent = parent.transform;
		}
		return g;
	}

	/// <summary>
	/// Loads scene index level with jet ski jetSki saved as the menu would have saved it.
	/// </summary>
	public static JetSki_Controller Build(int level, int jetSki) {
		Application.loadedLevel = level;
		PlayerPrefs.SetInt("LoadJetSki", jetSki);

		var prefabs = Add("Prefabs");
		touch = Add("Touch", prefabs);
		touch.AddComponent<Collider>();
		var effects = new Transform[4];
		var effectNames = new[] { "Hit", "Ring", "Splash", "Explosion" };
		for (int i = 0; i < effects.Length; i++) {
			effects[i] = Add(effectNames[i], prefabs, effectNames[i]).transform;
		}

		var manager = Add("GameManager").AddComponent<GameManager_CS>();
		manager.allJetskis = new GameObject[2];
		for (int i = 0; i < manager.allJetskis.Length; i++) {
			var jet = Add("JetSki" + i, prefabs);
			var body = jet.AddComponent<Rigidbody>();
			body.freezeRotation = true;
			body.drag = 0.8f;
			var controller = jet.AddComponent<JetSki_Controller>();
			controller.enabled = false;
			controller.jetskiMesh = Add("Mesh", jet);
			controller.waterHitSplash = Add("WaterHitSplash", jet).AddComponent<ParticleEmitter>();
			controller.speedSplash = Add("SpeedSplash", jet).AddComponent<ParticleEmitter>();
			controller.waterTrail = Add("WaterTrail", jet).AddComponent<ParticleEmitter>();
			controller.textUI = new GameObject[3];
			controller.hitParticle = effects[0];
			controller.ringParticle = effects[1];
			controller.splashParticle = effects[2];
			controller.explosionParticle = effects[3];
			controller.floatHeight = 1f;
			controller.bounceDamp = 0.1f;
			controller.rotationFactor = 60f;
			controller.jetSkiSpeed = 1000f + 200f * i;
			controller.jetSkiReverseSpeed = 250f;
			controller.stuntPower = 500f;
			controller.soundplaying = true;
			manager.allJetskis[i] = jet;
		}
		manager.spawnPosition = new Vector3(0, 1, 0);
		manager.spawnAngle = 0f;
		manager.canvas = Add("Canvas");
		manager.canvas.SetActive(false);

		var ui = Add("UIController").AddComponent<UIController>();
		foreach (var field in typeof(UIController).GetFields()) {
			if (field.FieldType == typeof(GameObject) && field.DeclaringType == typeof(UIController)) {
				field.SetValue(ui, Add(field.Name, ui.gameObject));
			}
		}
		ui.StuntCount.AddComponent<Text>();
		ui.waterDrops.AddComponent<Image>();
		ui.levelCompletePanel.SetActive(false);
		ui.levelFailedPanel.SetActive(false);
		manager.UiController = ui.gameObject;

		Add("Main Camera").AddComponent<SU_CameraFollow>();
		Add("CONTROL-FREAK").AddComponent<TouchController>();
		Add("CONTROL-FREAK1").AddComponent<TouchController>();
		Add("WaterFall").AddComponent<ParticleEmitter>();
		foreach (var name in new[] { "Crash", "Backflip", "FrontFlip" }) {
			Add(name);
		}
		foreach (var name in new[] { "Engine", "WaterSplash", "Collision", "FlagSound", "ToySound" }) {
			Add(name).AddComponent<AudioSource>();
		}
		Add("Flag", null, "Flag");
		Add("Flag", null, "Flag");

		Engine.Load(prefabs);
		craft = (JetSki_Controller)Object.FindObjectOfType(typeof(JetSki_Controller));
		return craft;
	}

	/// <summary>
	/// Sends the craft what the physics engine sends it when it meets an object tagged tag:
	/// OnTriggerEnter or OnTriggerExit a Collider, OnCollisionEnter or OnCollisionExit a Collision
	/// with one contact at the craft, normal up.
	/// </summary>
	public static void Touch(string message, string tag) {
		touch.tag = tag;
		object contact = touch.GetComponent<Collider>();
		if (message.StartsWith("OnCollision")) {
			contact = new Collision { gameObject = touch, contacts = new[] { new ContactPoint { point = craft.transform.position, normal = Vector3.up } } };
		}
		craft.gameObject.SendMessage(message, contact);
	}
}
