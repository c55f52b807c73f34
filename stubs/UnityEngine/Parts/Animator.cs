// Stands in for Unity's Animator: parameters, and states the host declares in place of an animator controller.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string name;
		public float normalizedTime;
		public float length;
		public bool IsName(string stateName) { return name != null && name == stateName; }
	}

	public class Animator : Behaviour
	{
		class State { public string name, param; public int value; public float length; }

		List<State> states = new List<State>();
		List<string> paramNames = new List<string>();
		List<int> paramValues = new List<int>();
		int current = -1;
		float enteredAt;

		// host: the state named name is current while parameter param equals value (a bool counts as 0/1); it lasts length seconds
		public void AddState(string name, string param, int value, float length)
		{
			states.Add(new State { name = name, param = param, value = value, length = length });
			Refresh();
		}

		public void SetBool(string name, bool value) { Set(name, value ? 1 : 0); }
		public void SetInteger(string name, int value) { Set(name, value); }
		public int GetInteger(string name) { int i = paramNames.IndexOf(name); return i < 0 ? 0 : paramValues[i]; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (current < 0) return new AnimatorStateInfo();
			var s = states[current];
			float t = Time.time - enteredAt;
			return new AnimatorStateInfo { name = s.name, length = s.length, normalizedTime = s.length > 0 ? t / s.length : 1f };
		}

		void Set(string name, int value)
		{
			int i = paramNames.IndexOf(name);
			if (i < 0) { paramNames.Add(name); paramValues.Add(value); }
			else paramValues[i] = value;
			Refresh();
		}

		// the first declared state whose parameter holds its value is current; entering it restarts its time
		void Refresh()
		{
			int found = states.FindIndex(s => GetInteger(s.param) == s.value);
			if (found != current) { current = found; enteredAt = Time.time; }
		}
	}
}
