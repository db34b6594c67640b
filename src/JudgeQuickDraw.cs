/*
 * Drives a timed minigame screen through Ready, Play and End states with a generic StateMachine.
 * InitilizeState registers the three states and enters Ready, whose coroutine waits 2 s and then
 * switches to Play. End shows the "EndState" child with the current score. The Score setter writes
 * each new value into the "PlayState/Score" text, and OnEnable resets it to 0.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LOGIC;
using Base.TOOL;

public class JudgeQuickDraw : MonoBehaviour
{
	enum state
	{
		Ready,
		Play,
		End
	}

	public struct Marker
	{
		public int Id;
		public Marker(int id)
		{
			this.Id = id;
		}
	}

	private int _score;
	private StateMachine<JudgeQuickDraw> mStateMachine;

	void Start ()
	{
	}
	// Update is called once per frame
	void Update ()
	{
	}

	private class StateReady : State<JudgeQuickDraw>
	{
		JudgeQuickDraw _root;
		public override void Enter(JudgeQuickDraw root)
		{
			_root = root;
			_root.StartCoroutine (CountDown ());
		}

		public override void Exit(JudgeQuickDraw root)
		{
			base.Exit(root);
		}

		IEnumerator CountDown()
		{
			yield return new WaitForSeconds (2f);
			// This relies on mStateMachine, so InitilizeState must have run before Ready is
			// entered.
			_root.mStateMachine.ChangeState (state.Play);
		}
	}

	private class StatePlay : State<JudgeQuickDraw>
	{
	}

	private class StateEnd : State<JudgeQuickDraw>
	{
		JudgeQuickDraw _root;

		public override void Enter(JudgeQuickDraw root)
		{
			// The child paths "EndState" and "EndState/Sorce" must exist, or Find returns null and
			// this throws.
			root.transform.Find ("EndState").gameObject.SetActive(true);
			root.transform.Find ("EndState/Sorce").GetComponent<Text> ().text = root.Score.ToString ();
		}

		public override void Exit(JudgeQuickDraw root)
		{
			root.transform.Find ("EndState").gameObject.SetActive (false);
		}
	}

	void OnEnable()
	{
		RePlay ();
	}

	void RePlay()
	{
		Score = 0;
	}

	void OnDestroy()
	{
	}

	int Score
	{
		set 
		{
			_score = value;
			// Setting Score needs a "PlayState/Score" Text child, including on the reset in
			// OnEnable.
			transform.Find ("PlayState/Score").GetComponent<Text> ().text =  _score.ToString();
		}
		get
		{
			return _score;
		}
	}

	void InitilizeState()
	{
		mStateMachine = new StateMachine<JudgeQuickDraw>(this);
		mStateMachine.Add (state.Ready, new StateReady());
		mStateMachine.Add (state.Play, new StatePlay());
		mStateMachine.Add (state.End, new StateEnd());
		mStateMachine.SetCurrentState (state.Ready);
	}
}
