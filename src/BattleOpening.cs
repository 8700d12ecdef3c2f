/*
 * Abstract base for a battle-opening animation component; subclasses load assets, play the opening
 * with sprites, and can signal completion through OnFinish.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class BattleOpening : MonoBehaviour
{
    public delegate void OnEventDelegate();
    public OnEventDelegate onFinish;
    protected string groundId;
    public abstract void Init(Battle.BATTLETYPE type, BattleData.BattleDirection direct, AssetBundleLoader loader, Dictionary<long, Sprite> sprites, bool isNoName = false);

    public abstract void LoadAssets(AssetBundleLoader loader);
    public abstract void StartAnimation(Dictionary<long, Sprite> sprites, OnEventDelegate onFinish);
    public abstract void Stop();
    public abstract void Skip();

    protected void OnFinish()
    {
        // The null check lets OnFinish be called safely when no finish callback has been assigned.
        if (onFinish != null)
        {
            onFinish();
        }
    }

    public void SetGround(string id)
    {
        groundId = id;
    }
}
