// Stand-in for the bought-in on-screen touch stick: there is no touch screen here. The stick's
// position is set directly; it is centred while untouched.
using UnityEngine;

public class TouchController : MonoBehaviour {

	public float horizontal;
	public float vertical;

	public float GetAxis(string axis) {
		return axis == "Horizontal" ? horizontal : vertical;
	}
}
