// The Unity player's part: start options, the scenes, and the input commands (shared/PLAN.md).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Start runs once and its exceptions are not caught; after it, each line of standard input is
	/// one command until input ends, and a failing command is printed to standard error with its
	/// line while the loop goes on.
	/// </summary>
	public static void Main(string[] args)
	{
		Game.Start(args);
		string line;
		while ((line = Console.In.ReadLine()) != null)
		{
			try { Game.Command(line); }
			catch (Exception e) { Console.Error.WriteLine("error: " + line + ": " + e.Message); }
		}
	}
}

public static class Game
{
	public static void Start(string[] args)
	{
		Host.Reset();
		Application.platform = RuntimePlatform.Android;
		Application.systemLanguage = SystemLanguage.Japanese;
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		// Defaults before options are read: Android, Japanese, reachable over a local network, and
		// a save folder named savedata.
		string data = "savedata";
		for (int i = 0; i < args.Length; i++)
		{
			// next is null for the last argument, so --platform or --language given last makes
			// Enum.Parse throw, and --data given last leaves data null.
			string next = i + 1 < args.Length ? args[i + 1] : null;
			switch (args[i])
			{
				case "--platform": Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), next); i++; break;
				case "--language": Application.systemLanguage = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), next); i++; break;
				case "--offline": Application.internetReachability = NetworkReachability.NotReachable; break;
				case "--data": data = next; i++; break;
				default: throw new ArgumentException("unknown option " + args[i]);
			}
		}
		// A relative folder is resolved against the current directory and created if it does not
		// exist.
		Application.persistentDataPath = Path.GetFullPath(data);
		Directory.CreateDirectory(Application.persistentDataPath);
		// All three scenes and the stage resources are registered before the first scene is
		// loaded.
		Host.RegisterScene("TitleScene", TitleScene.Build);
		Host.RegisterScene("MainScene", MainScene.Build);
		Host.RegisterScene("ResultScene", ResultScene.Build);
		Stages.Register();
		Host.LoadScene("TitleScene");
	}

	public static void Command(string line)
	{
		// A null separator array splits on any whitespace and empty entries are dropped, so extra
		// spaces do not shift the arguments.
		var a = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0 || a[0].StartsWith("#")) return;
		switch (a[0])
		{
			case "wait": Host.Run(F(a[1])); break;
			// Tokens after the third are rejoined with single spaces, so the argument may contain
			// spaces; a missing object or method token throws an index error that Main reports.
			case "click": Click(a[1], a[2], a.Length > 3 ? string.Join(" ", a.Skip(3)) : null); break;
			case "down": Host.PointerDown(F(a[1]), F(a[2])); break;
			case "move": Host.PointerMove(F(a[1]), F(a[2])); break;
			case "up": Host.PointerUp(); break;
			// Press, one frame, release, one frame: a tap always spans two steps.
			case "tap": Host.PointerDown(F(a[1]), F(a[2])); Host.Step(); Host.PointerUp(); Host.Step(); break;
			case "send": Find(a[1]).SendMessage(a[2], string.Join(" ", a.Skip(3))); break;
			// Only the word off disconnects; any other word reconnects.
			case "net": Application.internetReachability = a[1] == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; break;
			case "show": Host.Out.Write(Screen()); break;
			default: throw new ArgumentException("unknown command " + a[0]);
		}
	}

	/// <summary>
	/// Invariant culture, so a dot is the decimal separator whatever the machine's locale.
	/// </summary>
	static float F(string s) { return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }

	static GameObject Find(string name)
	{
		var go = GameObject.Find(name);
		if (go == null) throw new ArgumentException("no active object " + name);
		return go;
	}

	// A UI button press: the public METHOD on the component of OBJECT that has it, ARG by the parameter's type; then one frame.
	static void Click(string obj, string method, string arg)
	{
		// Components are tried in order and the first with a fitting method wins. A method fits
		// when it requires no more parameters than were given (one with an argument, none without)
		// and takes at least that many; an exact count is preferred. With arg 2, Foo() is excluded
		// and Foo(int) is used; with no arg, Foo() beats Foo(int x = 3).
		var go = Find(obj);
		foreach (var c in go.GetComponents<MonoBehaviour>())
		{
			var m = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
				.Where(x => x.Name == method && x.GetParameters().Count(p => !p.IsOptional) <= (arg == null ? 0 : 1) && x.GetParameters().Length >= (arg == null ? 0 : 1))
				.OrderBy(x => x.GetParameters().Length == (arg == null ? 0 : 1) ? 0 : 1).FirstOrDefault();
			if (m == null) continue;
			var ps = m.GetParameters();
			var vals = new object[ps.Length];
			// Only the first parameter takes the converted argument; every other slot gets its
			// declared default.
			for (int i = 0; i < ps.Length; i++) vals[i] = i == 0 && arg != null ? Arg(arg, ps[0].ParameterType) : ps[i].DefaultValue;
			try { m.Invoke(c, vals); }
			catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); }	// as Unity logs a failing button handler
			// The frame still runs after a handler throws.
			Host.Step();
			return;
		}
		throw new ArgumentException(obj + " has no public " + method);
	}

	static object Arg(string s, Type t)
	{
		// Strings pass unchanged, bool uses bool.Parse, enums are parsed from the text, and
		// anything else goes through Convert.ChangeType with invariant culture.
		if (t == typeof(string)) return s;
		if (t == typeof(bool)) return bool.Parse(s);
		if (t.IsEnum) return Enum.Parse(t, s);
		return Convert.ChangeType(s, t, System.Globalization.CultureInfo.InvariantCulture);
	}

	// What `show` prints: scene, active texts and sliders, popups, BGM, what the stand-ins show.
	public static string Screen()
	{
		var sb = new StringBuilder();
		sb.AppendLine("== " + Host.ActiveScene + " ==");
		foreach (var go in Host.SceneObjects())
		{
			if (!go.activeInHierarchy) continue;
			// A popup root prints as a popup; any other clone prints when its parent holds a
			// Canvas or, when it has no parent, when it or a descendant carries a text.
			if (go.GetComponent<PopupScript>() != null) sb.AppendLine("[popup " + go.name + "]");
			else if (go.name.EndsWith("(Clone)") && (go.transform.parent != null ? go.transform.parent.GetComponent<Canvas>() != null
				: HasText(go.transform))) sb.AppendLine("[" + go.name + "]");
			var t = go.GetComponent<TMPro.TextMeshProUGUI>();
			if (t != null && t.enabled && !string.IsNullOrEmpty(t.text)) sb.AppendLine("  " + go.name + ": " + Plain(t.text));
			var s = go.GetComponent<UnityEngine.UI.Slider>();
			// The 0.## format prints 1 for 1, 0.5 for 0.5 and 0.33 for 0.333.
			if (s != null) sb.AppendLine("  " + go.name + " = " + s.value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
			var im = go.GetComponent<UnityEngine.UI.Image>();
			if (im != null && im.sprite != null) sb.AppendLine("  " + go.name + ": [" + im.sprite.name + "]");
			var cg = go.GetComponent<CanvasGroup>();
			// The fade's own group is left out; any other group below alpha 1 is reported as
			// dimmed.
			if (cg != null && cg.alpha < 1f && go.GetComponent<FadeCanvasScript>() == null) sb.AppendLine("  " + go.name + ": dimmed");
			var v = go.GetComponent<UnityEngine.Video.VideoPlayer>();
			if (v != null && v.isPlaying && v.clip != null) sb.AppendLine("  " + go.name + ": video " + v.clip.name);
		}
		var sm = GameObject.Find("SoundManager");
		if (sm != null)
		{
			// Only the first two audio sources on the sound manager are checked, and the first
			// that is playing with a clip is reported.
			var bgm = sm.GetComponents<AudioSource>().Take(2).FirstOrDefault(x => x.isPlaying && x.clip != null);
			if (bgm != null) sb.AppendLine("BGM " + bgm.clip.name + (bgm.mute ? " (muted)" : ""));
		}
		foreach (var kv in Host.Showing) sb.AppendLine(kv.Key + ": " + kv.Value);
		return sb.ToString();
	}

	static bool HasText(Transform t)
	{
		// Depth-first over the whole subtree, stopping at the first text found.
		if (t.GetComponent<TMPro.TextMeshProUGUI>() != null) return true;
		foreach (Transform c in t) if (HasText(c)) return true;
		return false;
	}

	// The visible part of a text: up to a transparent run, tags dropped, one line.
	static string Plain(string s)
	{
		// For example, "A<b>B</b><alpha=#00>C" becomes "AB", and a text with a line break between
		// x and y becomes "x / y".
		int i = s.IndexOf("<alpha=#00>", StringComparison.Ordinal);
		if (i >= 0) s = s.Substring(0, i);
		return Regex.Replace(s, "<[^>]*>", "").Replace("\n", " / ");
	}
}
