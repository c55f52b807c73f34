// Stands in for the SessionM SDK (rewards portal and its session): logged actions become achievements the portal claims.
using System;
using System.Collections.Generic;
using StubServices;
using UnityEngine;

public enum ServiceRegion { USA, JAPAN }

public enum SessionState { Stopped, StartedOnline }

public enum ActivityType { Achievement, Portal }

public enum UserAction { AchievementEarned }

public interface IAchievementData
{
	string Name { get; }
}

public static class SessionMEventListener
{
	public static event Action<SessionState> NotifySessionStateChanged;
	public static event Action<int, string> NotifySessionError;
	public static event Action<ActivityType> NotifyActivityPresented;
	public static event Action<ActivityType> NotifyActivityDismissed;
	public static event Action<IDictionary<string, object>> NotifyUserInfoChanged;
	public static event Action<IAchievementData> NotifyUnclaimedAchievementDataUpdated;
	public static event Action<UserAction, IDictionary<string, object>> NotifyUserAction;

	static SessionMEventListener()
	{
		Host.Resetting += () =>
		{
			NotifySessionStateChanged = null; NotifySessionError = null; NotifyActivityPresented = null;
			NotifyActivityDismissed = null; NotifyUserInfoChanged = null;
			NotifyUnclaimedAchievementDataUpdated = null; NotifyUserAction = null;
		};
	}

	internal static void StateChanged(SessionState s) { NotifySessionStateChanged?.Invoke(s); }
	internal static void Error(int code, string message) { NotifySessionError?.Invoke(code, message); }
	internal static void Presented(ActivityType a) { NotifyActivityPresented?.Invoke(a); }
	internal static void Dismissed(ActivityType a) { NotifyActivityDismissed?.Invoke(a); }
	internal static void UserInfo(IDictionary<string, object> info) { NotifyUserInfoChanged?.Invoke(info); }
	internal static void Achievement(IAchievementData a) { NotifyUnclaimedAchievementDataUpdated?.Invoke(a); }
	internal static void UserActed(UserAction u, IDictionary<string, object> data) { NotifyUserAction?.Invoke(u, data); }
}

public class SessionM : MonoBehaviour
{
	class AchievementData : IAchievementData
	{
		public string Name { get; set; }
	}

	public const float PortalTime = 1f;	// game time the portal stays open
	static SessionM instance;
	static ServiceRegion region;
	static readonly HashSet<string> earned = new HashSet<string>();
	static readonly List<string> unclaimed = new List<string>();
	SessionState state = SessionState.Stopped;

	static SessionM()
	{
		Host.Resetting += () => { instance = null; region = ServiceRegion.USA; earned.Clear(); unclaimed.Clear(); };
	}

	static bool Online { get { return Application.internetReachability != NetworkReachability.NotReachable; } }

	public static void SetServiceRegion(ServiceRegion serviceRegion) { region = serviceRegion; }

	public static SessionM GetInstance()
	{
		if (instance == null) instance = new GameObject("SessionM").AddComponent<SessionM>();
		return instance;
	}

	void Awake()
	{
		if (instance == null) instance = this;
	}

	// The session starts with the object; while offline it reports an error instead.
	void Start()
	{
		StartSession();
	}

	bool StartSession()
	{
		if (state == SessionState.StartedOnline) return true;
		if (!Online)
		{
			SessionMEventListener.Error(100, "network unreachable");
			return false;
		}
		state = SessionState.StartedOnline;
		SessionMEventListener.StateChanged(state);
		SessionMEventListener.UserInfo(new Dictionary<string, object> { { "region", region.ToString() } });
		return true;
	}

	public int GetUnclaimedAchievementCount() { return unclaimed.Count; }

	// Each distinct action earns one achievement, unclaimed until the portal is shown.
	public void LogAction(string action)
	{
		if (!StartSession() || !earned.Add(action)) return;
		unclaimed.Add(action);
		SessionMEventListener.UserActed(UserAction.AchievementEarned, new Dictionary<string, object> { { "action", action } });
		SessionMEventListener.Achievement(new AchievementData { Name = action });
	}

	public bool ShowPortal()
	{
		if (!StartSession()) return false;
		string what = "rewards portal (" + region + "), " + unclaimed.Count + " achievement(s) claimed" + (unclaimed.Count > 0 ? ": " + string.Join(", ", unclaimed) : "");
		unclaimed.Clear();
		Host.Showing["portal"] = what;
		Host.Print("[SessionM] " + what);
		SessionMEventListener.Presented(ActivityType.Portal);
		// The portal closes on its own after PortalTime here, whereas SessionM's portal stays open
		// until the user dismisses it.
		Later.After(PortalTime, () =>
		{
			Host.Showing.Remove("portal");
			SessionMEventListener.Dismissed(ActivityType.Portal);
		});
		return true;
	}
}
