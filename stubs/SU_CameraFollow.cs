// Stand-in for the bought-in camera follow script: the camera belongs to the engine's renderer,
// which is not here, so it only holds the settings that the scripts change.
using UnityEngine;

public class SU_CameraFollow : MonoBehaviour {

	public enum FollowMode { CHASE, SPECTATOR }

	public FollowMode followMode;
	public float chaseHeight;
	public float followDamping;
	public float lookAtDamping;
}
