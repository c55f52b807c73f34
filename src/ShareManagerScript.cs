/*
 * Scene-persistent singleton that shares a fixed message and image through SocialConnector. Start
 * registers a share-result callback and writes a bundled texture to persistent storage as the
 * share image. Both share entry points set WaitFlg to block repeat taps and start the same
 * coroutine; they differ only in MaturiFlg. The callback grants a reward only when MaturiFlg is
 * set and the result reports a completed Twitter share: it raises the TAMA_NUM level by one,
 * saves, and updates the title screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;

public class ShareManagerScript : SingletonMonoBehaviour<ShareManagerScript>
{
    private bool MaturiFlg;
    private bool WaitFlg;

    void Awake()
    {
        // A second instance destroys its own object and stops here, so only the first one persists
        // across scenes.
        if (this != ShareManagerScript.Instance)
        {
            Destroy(this.gameObject);
            return;
        }

        DontDestroyOnLoad(this);
    }


    // Use this for initialization
    void Start()
    {
        MaturiFlg = false;
        WaitFlg = false;
        // Each call to Start adds one handler, and it stays registered for the life of the
        // singleton.
        SocialConnector.Callback += (bool completed, SocialConnector.ActivityType activityType, string stringActivityType) =>
        {
            Debug.LogFormat("SocialConnector.Callback activityType={0}, completed={1}, String = {2}", activityType, completed, stringActivityType);
            // Needs all three conditions, so shares started from ShareTitle never grant the
            // reward.
            if (MaturiFlg && activityType == SocialConnector.ActivityType.Twitter && completed)
            {
                SoundManager.Instance.PlaySE(EN_SE_SYSTEM.SE_CHIRIN, false);
                PlayerDataManagerScript.Instance.GameData.TwitterPresentFlg = true;
                PlayerDataManagerScript.Instance.ChangeLvData(EN_LV_KIND.TAMA_NUM, 1);
                PlayerDataManagerScript.Instance.SaveData();
                // The title manager is looked up when the result arrives, so the title scene must
                // still be loaded then.
                TitleManagerScript TMSc = GameObject.Find("TitleManager").GetComponent<TitleManagerScript>();
                TMSc.TwitterPresentObj.SetActive(false);
                TMSc.TwitterPresentDialog();
            }
        };


        // EncodeToPNG needs the loaded texture to be readable.
        Texture2D tex = Resources.Load("AE_image") as Texture2D;
        byte[] pngData = tex.EncodeToPNG();

        // Overwritten on every Start. The bytes are PNG even though the name ends in .jpg, and
        // both share methods use this same path.
        File.WriteAllBytes(Application.persistentDataPath + "/AE_image.jpg", pngData);

    }



    public void ShareTitle()
    {
        // Ignores taps until the coroutine has run past its one-frame wait.
        if (WaitFlg) return;
        SoundManager.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK, false);

        // Cleared so that a pending reward state left by iOSTwitter does not carry over to this
        // share.
        MaturiFlg = false;

        WaitFlg = true;
        string path = Application.persistentDataPath + "/AE_image.jpg";
        StartCoroutine(Share("超爽快!和風吹っ飛ばしアクション「かんなぎ少女」 #かんなぎ少女\nダウンロード：https://goo.gl/xxxxxx\n公式PV：https://www.youtube.com/watch?v=xxxxxxxxxxx\n\nこれおもしろい", null, path));
    }

    public void iOSTwitter()
    {
        if (WaitFlg) return;
        SoundManager.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK, false);

        // Marks this share as eligible for the reward in the callback.
        MaturiFlg = true;

        WaitFlg = true;
        string path = Application.persistentDataPath + "/AE_image.jpg";
        StartCoroutine(Share("超爽快!和風吹っ飛ばしアクション「かんなぎ少女」 #かんなぎ少女\nダウンロード：https://goo.gl/xxxxxx\n公式PV：https://www.youtube.com/watch?v=xxxxxxxxxxx\n\nこれおもしろい", null, path));
    }

    IEnumerator Share(string text, string url, string path)
    {
        Debug.Log("Share 処理");
        // Waits for the end of the frame before sharing; WaitFlg is cleared before the share call,
        // so the guard only covers this one-frame gap.
        yield return new WaitForEndOfFrame();
        WaitFlg = false;

        // Both callers pass the same non-empty path and a null url.
        if (string.IsNullOrEmpty(path))
        {
            SocialConnector.Share(text, url, null);
        }
        else
        {
            SocialConnector.Share(text, url, path);
        }
    }
}
