// Stand-in for LeanTween, the tweening library, which no registry serves: only scale and moveLocalX, with
// setEase and setOnComplete, as GameController calls them. Like the library, it runs its tweens from a
// hidden object of its own, every frame in game time, whether or not their targets are active.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType { linear, easeOutCubic }

public class LTDescr {

	internal GameObject Target;
	internal Vector3 From, To;
	internal float Duration, Elapsed;
	internal bool HasStarted;
	internal LeanTweenType Ease;
	internal Action OnComplete;
	internal Func<Transform, Vector3> Read;
	internal Action<Transform, Vector3> Write;

	public LTDescr setOnComplete (Action OnComplete) {
		this.OnComplete = OnComplete;
		return this;
	}

	public LTDescr setEase (LeanTweenType Ease) {
		this.Ease = Ease;
		return this;
	}

	// One frame of the tween, from the value its target had at the first frame; true once it has ended.
	internal bool Advance (float DeltaTime) {
		if (!HasStarted) {
			From = Read (Target.transform);
			HasStarted = true;
		}
		Elapsed += DeltaTime;
		float Progress = Math.Min (1f, Elapsed / Duration);
		if (Ease == LeanTweenType.easeOutCubic) {
			Progress = 1f - (1f - Progress) * (1f - Progress) * (1f - Progress);
		}
		Write (Target.transform, From + (To - From) * Progress);
		return Elapsed >= Duration;
	}
}

public class LeanTween : MonoBehaviour {

	private static LeanTween Runner;
	private readonly List<LTDescr> Tweens = new List<LTDescr> ();

	public static LTDescr scale (GameObject Target, Vector3 To, float Time) {
		return Add (new LTDescr { Target = Target, To = To, Duration = Time, Read = Part => Part.localScale, Write = (Part, Value) => Part.localScale = Value });
	}

	public static LTDescr moveLocalX (GameObject Target, float To, float Time) {
		return Add (new LTDescr { Target = Target, To = new Vector3 (To, 0f, 0f), Duration = Time, Read = Part => Part.localPosition,
			Write = (Part, Value) => Part.localPosition = new Vector3 (Value.x, Part.localPosition.y, Part.localPosition.z) });
	}

	private static LTDescr Add (LTDescr Tween) {
		if (Runner == null) {
			GameObject Holder = new GameObject ("~LeanTween");
			DontDestroyOnLoad (Holder);
			Runner = Holder.AddComponent<LeanTween> ();
		}
		Runner.Tweens.Add (Tween);
		return Tween;
	}

	void Update () {
		foreach (LTDescr Tween in Tweens.ToArray ()) {
			if (Tween.Target == null) {
				Tweens.Remove (Tween);
			} else if (Tween.Advance (Time.deltaTime)) {
				Tweens.Remove (Tween);
				if (Tween.OnComplete != null) {
					Tween.OnComplete ();
				}
			}
		}
	}
}
