/*
 * Wraps one sound effect described by a key-value map, whose "seid" entry names a clip loaded from
 * the asset path "se/" plus that id. Before a clip can sound, three steps must run in order:
 * AddAsset queues the path on a loader, OnLoadAsset fetches the AudioClip after loading, and Play
 * passes it to SoundManager. The plain constructor always enables the voice. The footer-typed
 * constructor enables it only when "force" is 1 or the footer's last tapped type matches, and
 * marks it to play just once.
 */
using System.Collections.Generic;
using UnityEngine;

public class CampaignVoice
{
	string seId;
	bool isEnabled;
	bool isPlayOnce;

	AudioClip audioClip;

    public CampaignVoice(IDictionary<string, object> data, AssetBundleLoader loader = null)
    {
        ParseData(data);
        
        // isPlayOnce stays false here, so a voice built this way can be played any number of
        // times.
        isEnabled = true;
        if (loader != null)
        {
            AddAsset(loader);
        }
    }

    public CampaignVoice(Footer.TYPE type, IDictionary<string, object> data, AssetBundleLoader loader = null)
    {
        var forced = ParseData(data);
        // When neither condition holds, isEnabled stays false, and AddAsset, OnLoadAsset and Play
        // all do nothing for this instance.
        if (forced || MonoSingleton<SceneManager>.instance.GetFooter().lastTapType == type)
        {
            isEnabled = true;
            isPlayOnce = true;
            if (loader != null)
            {
                AddAsset(loader);
            }
        }
    }

    private bool ParseData(IDictionary<string, object> data)
    {
        var forced = false;
        object val;
        if (data.TryGetValue("seid", out val))
        {
            seId = val.ToString();
        }
        if (data.TryGetValue("force", out val))
        {
            // int.Parse throws on a non-numeric value; any number other than 1, such as 2, gives
            // false.
            forced = int.Parse(val.ToString()) == 1;
        }

        return forced;
    }

    public void AddAsset(AssetBundleLoader loader)
    {
        if (isEnabled && !string.IsNullOrEmpty(seId))
        {
            loader.Add("se/" + seId);
        }
    }

    public void OnLoadAsset(AssetBundleLoader loader, bool play = false)
    {
        if (isEnabled && !string.IsNullOrEmpty(seId))
        {
            audioClip = loader.LoadObject("se/" + seId, seId) as AudioClip;
            if (play)
            {
                Play();
            }
        }
    }

    public void Play()
    {
        if (isEnabled && audioClip != null)
        {
            SoundManager.instance.PlaySE(audioClip);
            if (isPlayOnce)
            {
                // After the first successful play, a play-once voice disables itself, so later
                // Play calls are no-ops.
                isEnabled = false;
            }
        }
    }
}
