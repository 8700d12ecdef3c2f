/*
 * Replays a non-looping sprite animation at intervals and hides the sprite between plays. Update
 * compares whole seconds of Time.time. It restarts the animation when more than intervalSec
 * seconds have passed since the last start and the current second is divisible by intervalSec + 1.
 */
using UnityEngine;

[RequireComponent(typeof(UISpriteAnimation))]
public class FlashIcon : MonoBehaviour
{
    [SerializeField]
    private float interval = 1.0f;
    private int intervalSec = 1;

    // Privates
    private int lastSec;

    private UISpriteAnimation _anim;
    private UISprite _sprite;

    private UISpriteAnimation anim { get {return _anim ?? (_anim = GetComponent<UISpriteAnimation>());} }
    private UISprite sprite { get { return _sprite ?? (_sprite = GetComponent<UISprite>()); } }

    public string namePrefix
    {
        get { return anim.namePrefix; }
        set { anim.namePrefix = value; }
    }

    void Awake()
    {
        // Starts hidden; Restart makes the sprite visible again.
        sprite.enabled = false;
        anim.loop = false;
    }

    void OnEnable()
    {
        // Runs the check as soon as the object is enabled instead of waiting for the next frame.
        Update();
    }

    private void Restart()
    {
        sprite.enabled = true;
        anim.ResetToBeginning();
        anim.Play();
    }

    void Update()
    {
        if (!anim.isPlaying)
        {
            sprite.enabled = false;
            var time = (int)Time.time;
            // With intervalSec at 1, restarts happen on even seconds at least two seconds apart,
            // e.g. at 2, 4 and 6.
            if( ( intervalSec < time - lastSec ) && ( time % ( intervalSec + 1 ) == 0 ) )
            {
                lastSec = time;
                Restart();
            }
        }
    }

    public void SetSprite(string name)
    {
        sprite.spriteName = "flash_GOD_01";
    }
}
