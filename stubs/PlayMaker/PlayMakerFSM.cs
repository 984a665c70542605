// Stand-in for the PlayMaker visual-scripting add-on: an FSM that logs the events it is sent.
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour {
	public Fsm Fsm = new Fsm();
}

public class Fsm {
	public void Event(string eventName) => Debug.Log("FSM event: " + eventName);
}
