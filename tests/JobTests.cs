/*
 * Checks the game scripts end to end by building a level with Level.Build, running engine frames
 * with held keys through Play and sending trigger and collision messages through Level.Touch, then
 * reading positions, panels, sounds and effect counts back from the scene. Every test starts with
 * Load, which rebuilds the scene and reconnects the craft and its UIController; the static
 * PlayerPrefs, Input and Engine state still carries over between tests. Each frame is 0.02 s, so
 * frame counts below are times: 50 frames is one second.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in keeps one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays levels that the example's Level.Build loads: one test a job of ../shared/jobs.md, then the
/// rules that the jobs rest on.
/// </summary>
public class JobTests {

	JetSki_Controller craft;
	UIController ui;

	void Load(int level, int jetSki = 0) {
		// LevelsUnlocked is static and outlives a test, so it is reset to 0 so that a test sees
		// only what this level writes, as Job1 expects 9 after loading level 9.
		PlayerPrefs.SetInt("LevelsUnlocked", 0);
		craft = Level.Build(level, jetSki);
		ui = craft.uihandler;
	}

	static void Play(int frames, string keys = "") {
		Input.held = keys;
		for (int i = 0; i < frames; i++) {
			Engine.Frame();
		}
		// Keys are released so that touches sent after Play see none held.
		Input.held = "";
	}

	GameManager_CS Manager => craft.gameManager.GetComponent<GameManager_CS>();
	static SU_CameraFollow Camera => GameObject.Find("Main Camera").GetComponent<SU_CameraFollow>();
	static bool Playing(string sound) => GameObject.Find(sound).GetComponent<AudioSource>().isPlaying;
	static int Count(string effect) => GameObject.FindGameObjectsWithTag(effect).Length;

	void Land(float pitch) {
		// Sets the mesh pitch, then reports touching water, as a landing at that angle would.
		craft.jetskiMesh.transform.localEulerAngles = new Vector3(pitch, 0, 0);
		Level.Touch("OnTriggerEnter", "Water");
	}

	void AssertEndPanel(bool complete) {
		Assert.Equal(complete, ui.levelCompletePanel.activeSelf);
		Assert.Equal(!complete, ui.levelFailedPanel.activeSelf);
		Assert.False(ui.allowControl);
		// Both end panels are expected to hide these four pieces of in-game UI as well.
		foreach (var hidden in new[] { ui.UI_PauseButt, ui.UIJoysticks, ui.UIClock, ui.inGameUI }) {
			Assert.False(hidden.activeSelf);
		}
	}

	[Fact]
	public void Job1_LevelStartsWithTheSavedJetSki() {
		Load(9, 1);
		// 1200 is 1000 + 200 × 1, the speed Level.Build gives jet ski index 1.
		Assert.Equal(1200f, craft.jetSkiSpeed);
		Assert.True(craft.enabled);
		// Height 1 is the manager's spawnPosition set by Level.Build.
		Assert.Equal(1f, craft.transform.position.y);
		Assert.True(Manager.canvas.activeSelf);
		Assert.Equal(9, PlayerPrefs.GetInt("LevelsUnlocked"));

		// A higher unlocked count is expected to stay when an earlier level loads.
		PlayerPrefs.SetInt("LevelsUnlocked", 12);
		Level.Build(9, 1);
		Assert.Equal(12, PlayerPrefs.GetInt("LevelsUnlocked"));
	}

	[Fact]
	public void Job2_CraftFloatsNearTheWaterLevel() {
		Load(1);
		Play(500);
		Assert.InRange(craft.transform.position.y, 0.5f, 2f);
	}

	[Fact]
	public void Job3_ThrottleReverseAndSteer() {
		Load(1);
		Play(10, "d");
		Assert.Equal(0f, craft.transform.rotation.eulerAngles.y);

		Play(30, "s");
		Assert.True(craft.rigidbody.velocity.z < -1);
		Assert.Equal(SU_CameraFollow.FollowMode.CHASE, Camera.followMode);
		Assert.Equal(5f, Camera.chaseHeight);

		Play(50, "w");
		Assert.True(craft.rigidbody.velocity.z > 10);
		Assert.True(Playing("Engine"));
		Assert.Equal(SU_CameraFollow.FollowMode.SPECTATOR, Camera.followMode);
		Assert.Equal(7f, Camera.chaseHeight);

		GameObject.Find("CONTROL-FREAK").GetComponent<TouchController>().horizontal = 1;
		Play(20);
		Assert.Equal(24f, craft.transform.rotation.eulerAngles.y, 0.1f);
		Assert.False(Playing("Engine"));
	}

	[Fact]
	public void Job4_FlipsCountOncePerHalfSecondAndCompleteTheStuntLevel() {
		Load(9);
		// Starting 40 units up leaves time to flip while falling; 90 frames is 1.8 s, in which two
		// flips are expected to count.
		craft.transform.position = new Vector3(0, 40, 0);
		Play(90, "q");
		Assert.Equal(2, Manager.stuntCount);
		Assert.Equal("2/8", ui.StuntCount.GetComponent<Text>().text);

		// Console output is captured to count the lines the ad stub prints, then restored before
		// asserting so that later output is seen again.
		var standard = System.Console.Out;
		var output = new System.IO.StringWriter();
		System.Console.SetOut(output);
		Manager.stuntCount = 8;
		// 110 frames is 2.2 s, past the two seconds the end panel waits.
		Play(110);
		System.Console.SetOut(standard);
		Assert.True(ui.levelCompletePanel.activeSelf);
		Assert.Single(Regex.Matches(output.ToString(), "interstitial asked for"));
	}

	[Fact]
	public void Job5_SteepWaterLandingCrashesAndFails() {
		Load(1);
		// A 50 degree pitch lies beyond the 40 degree limit checked in
		// LandingUnderFortyDegreesEitherWayIsNoCrash.
		Land(50);
		Assert.True(craft.crash);
		Assert.True(craft.textUI[0].activeSelf);
		Assert.Equal(180f, craft.jetskiMesh.transform.localEulerAngles.z, 0.1f);
		Assert.Equal(1, craft.waterHitSplash.particleCount);
		Assert.Equal(0.5f, ui.waterDrops.GetComponent<Image>().alpha);
		// 101 frames is 2.02 s, just past two seconds.
		Play(101);
		Assert.True(ui.levelFailedPanel.activeSelf);
	}

	[Fact]
	public void Job6_DeadHitCrashesHidesFlagsAndTerrainDrags() {
		Load(1);
		Level.Touch("OnCollisionEnter", "Terrain");
		Assert.Equal(15f, craft.rigidbody.drag);
		Level.Touch("OnCollisionExit", "Terrain");
		Assert.Equal(0.8f, craft.rigidbody.drag);

		Level.Touch("OnCollisionEnter", "Dead");
		Assert.True(craft.crash);
		Assert.False(craft.rigidbody.freezeRotation);
		Assert.Equal(0, Count("Flag"));
		Assert.Equal(1, Count("Explosion"));
		Assert.True(Playing("ToySound"));
	}

	[Fact]
	public void Job7_TrackZones() {
		Load(5);
		Level.Touch("OnTriggerEnter", "Flag");
		Assert.True(Playing("FlagSound"));
		Assert.Equal(1, Count("Ring"));

		Level.Touch("OnTriggerEnter", "Boost");
		Assert.Equal(1500f, craft.jetSkiSpeed);
		Level.Touch("OnTriggerExit", "Boost");
		Assert.Equal(1000f, craft.jetSkiSpeed);

		craft.transform.rotation = Quaternion.Euler(20, 30, 0);
		Level.Touch("OnTriggerEnter", "360off");
		Assert.Equal(0f, craft.transform.rotation.eulerAngles.x, 0.01f);
		Assert.Equal(2.75f, Camera.followDamping);
		Assert.Equal(2f, Camera.lookAtDamping);
		Assert.Equal(1500f, craft.jetSkiSpeed);

		Level.Touch("OnTriggerEnter", "360On");
		Assert.Equal(RigidbodyConstraints.FreezeRotationZ, craft.rigidbody.constraints);
		Assert.Equal(1f, Camera.followDamping);
		Assert.Equal(10f, Camera.lookAtDamping);
		Assert.Equal(2500f, craft.jetSkiSpeed);
	}

	[Fact]
	public void Job8_LevelCompleteUnlocksAtOnceAndShowsThePanelAfterTwoSeconds() {
		Load(4);
		Play(10, "w");
		Level.Touch("OnTriggerEnter", "LevelFinish");
		Assert.False(Playing("Engine"));
		Assert.Equal(5, PlayerPrefs.GetInt("LevelsUnlocked"));
		// 95 frames is 1.9 s, so the panel is still hidden; 10 more frames reach 2.1 s.
		Play(95);
		Assert.False(ui.levelCompletePanel.activeSelf);
		Play(10);
		AssertEndPanel(true);

		PlayerPrefs.SetInt("LevelsUnlocked", 12);
		Level.Build(4, 0);
		Level.Touch("OnTriggerEnter", "LevelFinish");
		Assert.Equal(12, PlayerPrefs.GetInt("LevelsUnlocked"));
	}

	[Fact]
	public void Job9_LevelFailedShowsThePanelAfterTwoSeconds() {
		Load(4);
		Play(10, "w");
		Level.Touch("OnCollisionEnter", "WoodLog");
		Assert.False(Playing("Engine"));
		Play(95);
		Assert.False(ui.levelFailedPanel.activeSelf);
		Play(10);
		AssertEndPanel(false);
	}

	[Fact]
	public void LandingUnderFortyDegreesEitherWayIsNoCrash() {
		Load(1);
		Land(35);
		Assert.False(craft.crash);
		Load(1);
		// -45 is expected to crash too, so the limit holds for a pitch of either sign.
		Land(-45);
		Assert.True(craft.crash);
	}

	[Fact]
	public void LevelFailedShowsNothingOnceTheLevelIsComplete() {
		Load(1);
		Level.Touch("OnTriggerEnter", "LevelFinish");
		Level.Touch("OnCollisionEnter", "Dead");
		// Failing after finishing is expected to leave only the complete panel showing after 2.2
		// s.
		Play(110);
		Assert.True(ui.levelCompletePanel.activeSelf);
		Assert.False(ui.levelFailedPanel.activeSelf);
	}

	[Fact]
	public void ThrottleIsRefusedWhenControlIsOff() {
		Load(1);
		ui.allowControl = false;
		Play(50, "w");
		Assert.False(Playing("Engine"));
		Assert.True(craft.rigidbody.velocity.z < 1);
	}

	[Fact]
	public void SplashAndHitEffectsComeAtMostOnceASecond() {
		Load(1);
		Level.Touch("OnTriggerEnter", "Water");
		Level.Touch("OnTriggerEnter", "Water");
		Level.Touch("OnCollisionEnter", "Untagged");
		Level.Touch("OnCollisionEnter", "Untagged");
		Assert.Equal(1, Count("Splash"));
		Assert.Equal(1, Count("Hit"));
		// 51 frames is 1.02 s, just past the one-second gap, so one more of each effect is
		// expected.
		Play(51);
		Level.Touch("OnTriggerEnter", "Water");
		Level.Touch("OnCollisionEnter", "Untagged");
		Assert.Equal(2, Count("Splash"));
		Assert.Equal(2, Count("Hit"));
	}

	[Theory]
	[InlineData(12, false)]
	[InlineData(13, true)]
	public void ToyFailsSceneThirteenOnly(int level, bool fails) {
		Load(level);
		Level.Touch("OnCollisionEnter", "Toy");
		Assert.True(Playing("ToySound"));
		Play(110);
		Assert.Equal(fails, ui.levelFailedPanel.activeSelf);
	}

	[Theory]
	[InlineData(3, RigidbodyConstraints.FreezeRotationX)]
	[InlineData(7, (RigidbodyConstraints)0)]
	public void ThreeSixtyOnConstraintsDependOnTheScene(int level, RigidbodyConstraints constraints) {
		Load(level);
		Level.Touch("OnTriggerEnter", "360On");
		Assert.Equal(constraints, craft.rigidbody.constraints);
	}
}
