// The persistent managers, placed in TitleScene (a second copy destroys itself when the title loads again).
using System;
using System.Linq;
using UnityEngine;

public static class Managers
{
	/// <summary>
	/// Each manager is a root object with no parent; only SessionM and the two utility objects
	/// under AdManager are children.
	/// </summary>
	public static void Build()
	{
		var gm = Make.Obj("GameManager", null, typeof(GameManagerScript)).GetComponent<GameManagerScript>();
		// SessionM is deactivated as soon as it is created, before its component is stored on the
		// GameManager.
		gm.SeM = Make.Hidden(Make.Obj("SessionM", gm.gameObject, typeof(SessionM))).GetComponent<SessionM>();
		gm.NiftySettingObj = Make.Prefab("NCMBSettings");

		Make.Obj("PlayerDataManager", null, typeof(PlayerDataManagerScript));

		var sm = Make.Obj("SoundManager", null, typeof(SoundManager)).GetComponent<SoundManager>();
		// Music clips get length 60 and system sounds length 1, each array indexed by enum value
		// through Clips.
		sm.BGM = Clips(typeof(EN_BGM_KIND), 60f);
		sm.SE_System = Clips(typeof(EN_SE_SYSTEM), 1f);

		var ad = Make.Obj("AdManager", null, typeof(AdManager));
		var am = ad.GetComponent<AdManager>();
		am.Android_UnityAdsID = "1000001"; am.ios_UnityAdsID = "1000002";
		am.Android_Banner = "ca-app-pub-0000/1"; am.Android_Interstitial = "ca-app-pub-0000/2"; am.Android_CustomBanner_Adfuri = "adfuri-android";
		am.ios_Banner = "ca-app-pub-0000/3"; am.ios_Interstitial = "ca-app-pub-0000/4"; am.ios_CustomBanner_Adfuri = "adfuri-ios";
		// TestDeviceID is an empty array rather than null.
		am.TestDeviceID = new string[0];
		Make.Obj("AdfurikunUtility", ad, typeof(AdfurikunUtility));
		Make.Obj("AdfurikunMovieRewardUtility", ad, typeof(AdfurikunMovieRewardUtility));

		var pu = Make.Obj("PurchaserObj", null, typeof(Purchaser)).GetComponent<Purchaser>();
		// A single choice, so Popup stores no ButtonN label field on PopupScript.
		pu.PreKakinOKObj = Make.Popup("KakinDialog", "購入", "", "OK");
		var wait = Make.Prefab("KakinWait", typeof(KakinWaitScript));
		wait.GetComponent<KakinWaitScript>().WaitLabel = Make.Text(wait, "WaitLabel");
		pu.PreKakinWaitObj = wait;

		Make.Obj("ShareManager", null, typeof(ShareManagerScript));
		Make.Obj("GTextData", null, typeof(GTextDataScript));
	}

	// One clip per enum member, at index = its value, named after it.
	static AudioClip[] Clips(Type kind, float length)
	{
		// Members whose names start with MAX are left out, and the array length is the largest
		// remaining value plus one, so gaps leave null slots: values 0, 1 and 3 give length 4 with
		// slot 2 null. An enum with no other members makes Max throw.
		var vals = Enum.GetValues(kind).Cast<object>().Where(v => !Enum.GetName(kind, v).StartsWith("MAX")).ToArray();
		var clips = new AudioClip[vals.Max(v => Convert.ToInt32(v)) + 1];
		foreach (var v in vals) clips[Convert.ToInt32(v)] = Make.Clip(Enum.GetName(kind, v), length);
		return clips;
	}
}
