// Stands in for SpriteStudio's player (Script_SpriteStudio_Root): times the animation plays and reports their end; draws nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Script_SpriteStudio_Root : MonoBehaviour
{
	public enum PlayStyle { NO_CHANGE = -1, NORMAL = 0, PINGPONG = 1 }

	public delegate bool FunctionCallBackPlayEnd(Script_SpriteStudio_Root InstanceRoot, GameObject ObjectControl);

	static readonly List<Script_SpriteStudio_Root> playing = new List<Script_SpriteStudio_Root>();

	public FunctionCallBackPlayEnd FunctionPlayEnd;
	public float AnimationLength = 1f;	// seconds one play of any animation lasts
	public bool PlayOnStart;			// as set in the inspector: plays animation 0 once when the object starts
	public int IndexAnimation;
	public PlayStyle Style = PlayStyle.NORMAL;
	int timesPlay = 1;
	float rateSpeed = 1f;
	float elapsed;

	static Script_SpriteStudio_Root()
	{
		Host.Frame += Tick;
		Host.Resetting += () => playing.Clear();
	}


	void Start()
	{
		if (PlayOnStart) AnimationPlay(0, 1);
	}

	// -1 (or 0 for the speed) keeps the previous setting; times 0 loops until stopped.
	public bool AnimationPlay(int IndexAnimation = -1, int TimesPlay = -1, int FrameInitial = -1, float RateSpeed = 0f,
		PlayStyle KindStylePlay = PlayStyle.NO_CHANGE, string LabelStart = "", int FrameOffsetStart = int.MinValue,
		string LabelEnd = "", int FrameOffsetEnd = int.MaxValue)
	{
		if (IndexAnimation >= 0) this.IndexAnimation = IndexAnimation;
		if (TimesPlay >= 0) timesPlay = TimesPlay;
		if (RateSpeed != 0f) rateSpeed = Math.Abs(RateSpeed);
		if (KindStylePlay != PlayStyle.NO_CHANGE) Style = KindStylePlay;
		elapsed = 0f;
		if (!playing.Contains(this)) playing.Add(this);
		return true;
	}

	public void AnimationStop()
	{
		playing.Remove(this);
	}

	static void Tick(float dt)
	{
		foreach (var root in playing.ToArray())
		{
			if (root == null) { playing.Remove(root); continue; }
			if (!root.enabled || !root.gameObject.activeInHierarchy) continue;	// paused while hidden
			root.elapsed += dt * root.rateSpeed;
			if (root.timesPlay <= 0 || root.elapsed < root.timesPlay * root.AnimationLength) continue;
			playing.Remove(root);
			if (root.FunctionPlayEnd != null) root.FunctionPlayEnd(root, root.gameObject);
		}
	}
}
