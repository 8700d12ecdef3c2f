/*
 * Plays a scripted story scene: it requests a scenario by name from the server, queues every asset
 * the scenario names into the loader, then builds character and image frames, caches voice and SE
 * clips and starts running commands. PlayNextCommand runs commands in a loop while each handler
 * returns true; a handler that returns false pauses playback. A timer (EndWait), a background tap,
 * a story button click, the end of a foreground spine animation or an external event call then
 * resumes it. playStatus and enableBackgroundClick decide what a background tap does. Once no
 * command is left, OnEndScenario either changes scene, invokes a callback or removes this scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class Story : MonoBehaviour
{
    /// <summary>
    /// SetHeader fills these labels from the boot parameters, then lays out the table.
    /// </summary>
    [System.Serializable]
    public class HeaderUI
    {
        public UILabel chapterCName;
        public UILabel chapterCaption;
        public UILabel chapterTitle;
        public UILabel areaCaption;
        public UILabel areaName;
        public UITable table;
    }

    [SerializeField]
    private AssetBundleLoader loader;

    [SerializeField]
    private GameObject main;

    [SerializeField]
    private StoryStageCamera stageCamera;

    [SerializeField]
    private GameObject charStage;

    [SerializeField]
    private GameObject imageStage;

    [SerializeField]
    private GameObject charPrefab;

    [SerializeField]
    private GameObject imagePrefab;

    [SerializeField]
    private StoryBackground backGround;

    [SerializeField]
    private StoryStageEffect stageEffect;

    [SerializeField]
    private UITexture bgTexture;

    [SerializeField]
    private UILabel monoText;

    [SerializeField]
    private StoryButton storyButton;

    [SerializeField]
    private GameObject activeBoard;

    [SerializeField]
    private StoryActiveBoard boards;

    [SerializeField]
    private StoryLogBoard logBoard;

    [SerializeField]
    private UILabel logButtonLabel;

    [SerializeField]
    private GameObject headerObject;

    [SerializeField]
    private GameObject topUIObject;

    [SerializeField]
    private SpineUtility spineFilter;

    [SerializeField]
    private SpineUtility spineBackground;

    [SerializeField]
    private SpineUtility spineForeground;

    [SerializeField]
    private UIPanel tutorialButtons;

    [SerializeField]
    private GameObject skipConfirm;

    [SerializeField]
    private HeaderUI headerUI = new HeaderUI();

    /// <summary>
    /// Set in OnStartScene and read by almost every later step, so OnStartScene must run before the
    /// response and load callbacks.
    /// </summary>
    private StoryData.BootParam bootParam;

    private StoryData.Scenario scenario;

    /// <summary>
    /// Frame of the character speaking the text being typed. ShowText sets it, and FinishedShowText
    /// clears it after swapping in the follow-up animations.
    /// </summary>
    private StoryChar currentChar;

    private List<StoryChar> chars = new List<StoryChar>();

    private List<StoryImage> images = new List<StoryImage>();

    /// <summary>
    /// Set by ShowMonoText so that FinishedShowMonoText acts only for a mono text this class
    /// started.
    /// </summary>
    private bool waitTextFinished;

    /// <summary>
    /// Set by a "hide board" command, so PlayNextCommand stops re-activating activeBoard before
    /// each step.
    /// </summary>
    private bool hideActiveBoard;

    /// <summary>
    /// Keyed by voice name and filled in OnLoadAsset; PlayVoice skips names missing here.
    /// </summary>
    private Dictionary<string, AudioClip> voiceResources = new Dictionary<string, AudioClip>();

    /// <summary>
    /// Holds only SEs that SoundManager did not already know; PlaySE plays the others by name.
    /// </summary>
    private Dictionary<string, AudioClip> seResources = new Dictionary<string, AudioClip>();

    /// <summary>
    /// Records what a background tap should interrupt: a skippable timed wait, a typing text board
    /// or typing mono text.
    /// </summary>
    enum PLAYSTATUS
    {
        NONE   = 0,
        INVOKE = 1,
        TEXT   = 2,
        MONOTEXT = 3,
    }

    /// <summary>
    /// Sorting orders within a sorting layer; a higher order draws in front, so the background
    /// spine sits behind and the filter spine on top.
    /// </summary>
    public enum STAGEORDER
	{
        BACKGROUND     = 1,
		CHARBASE       = 10,
		CHARSTEPFORWARD = 50,
		CHAREFFECT     = 100,
        STAGEEFFECT    = 110,
        FRONTFILTER    = 120,
	}

    private PLAYSTATUS playStatus;

    /// <summary>
    /// True only while playback is paused waiting for a tap to advance. PlayNextCommand clears it
    /// at the start of each run.
    /// </summary>
    private bool enableBackgroundClick;

    private bool enableForegroundClick;

    /// <summary>
    /// True while a story button is shown; OnClickBackground ignores taps until OnClickStoryButton
    /// clears it.
    /// </summary>
    private bool enableButton;

    private bool disableSkip;

    /// <summary>
    /// Looping animation that the foreground spine switches to when it ends, leaving playback
    /// waiting for a tap on it.
    /// </summary>
    private string foregroundTapNextAnim;

    /// <summary>
    /// Fallbacks for mono text when a command has no "cps" or "size" argument.
    /// </summary>
    private int defaultCharsParSecond = 20;

    private int defaultFontSize       = 26;

    /// <summary>
    /// Hides the stage until assets are loaded and wires the child components' callbacks back to
    /// this class.
    /// </summary>
    private void Awake()
    {
        main.gameObject.SetActive(false);
        backGround.onClickCallback = OnClickBackground;
        storyButton.onClickCallback = OnClickStoryButton;
        logBoard.onFinished = OnFinishedLogSwitch;
    }

    private void OnStartScene(object param)
    {
        bootParam = param as StoryData.BootParam;
        // With no boot parameter, a fixed default scenario is played as non-tutorial.
        if(bootParam == null) {
            bootParam = new StoryData.BootParam();
            bootParam.scenarioName = "A10105002";
            bootParam.isTutorial = false;
        }
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
        // The endpoint follows ProtocolManager's tutorial flag, not bootParam.isTutorial.
        service.url = MonoSingleton<ProtocolManager>.instance.isTutorial ? "tutorial/story/" : "story/";
		service.onRecieveResponse += OnReceiveStory;
		service.request.param.Add("name", bootParam.scenarioName);
		service.isLoading = false;
		ProtocolManager.Request(service);
        // The loading indicator stays up until OnLoadAsset finishes building the stage.
        MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
    }

    /// <summary>
    /// Builds the scenario from the response and queues every asset path it references. These paths
    /// must match the ones OnLoadAsset and SetBackground read back.
    /// </summary>
    public void OnReceiveStory(ProtocolService.ProtocolServiceBase service)
    {
        scenario = new StoryData.Scenario(service.responseObject.param);

        loader.Clear();
        // A nonzero debugBg replaces all of the scenario's backgrounds with one, e.g. debugBg 3
        // loads only "story/bg/story_bg_3".
        if(bootParam.debugBg != 0) {
            loader.Add("story/bg/story_bg_" + bootParam.debugBg);
        } else {
            foreach(string id in scenario.bgs) {
                loader.Add("story/bg/story_bg_" + id);
            }
        }
        foreach(StoryData.Char ch in scenario.chars.Values) {
            loader.Add(ch.assetName);
        }
        foreach(StoryData.Spine spine in scenario.spines.Values) {
            loader.Add(spine.assetName);
        }
        foreach(StoryData.Image image in scenario.images.Values) {
            loader.Add(image.assetName);
        }

        foreach(string voice in scenario.voice)
            loader.Add("voice/" + voice);

        foreach(string bgm in scenario.bgms)
            loader.Add(SoundManager.BgmAssetName(bgm));

        foreach(string se in scenario.ses) {
            // SEs SoundManager already holds are not loaded again; OnLoadAsset applies the same
            // test when caching clips.
            if(MonoSingleton<SoundManager>.instance.ExistSE(se) == false) {
                loader.Add("se/" + se);
            }
        }

        // EventDelegate.Set replaces the listeners rather than adding one, so OnLoadAsset is the
        // only load handler.
        EventDelegate.Set(loader.onLoad, OnLoadAsset);
        loader.Load(true);
    }

    public void OnLoadAsset()
    {
        // When checkLoadData is set, an asset bundle error aborts the scene with an exception
        // instead of playing with missing assets.
        if (bootParam.checkLoadData && MonoSingleton<AssetBundleManager>.instance.isLoadError) {
            throw new System.Exception("AssetBundleロードエラー");
        }
        main.gameObject.SetActive(true);
        SetHeader();

        tutorialButtons.gameObject.SetActive(bootParam.isTutorial && !bootParam.disableSkip);

        stageEffect.Init(scenario);

        foreach (StoryData.Char ch in scenario.chars.Values) {
            StoryChar frame = CreateStoryCharFrame();
            // chars.Count gives each frame its creation index, 0, 1, 2 and so on, in dictionary
            // value order.
            frame.Init(loader, scenario, ch, chars.Count);
            // Linking the frame back to the data lets commands that find a character by target
            // reach its frame.
            ch.frame = frame;
            chars.Add(frame);
        }

        foreach(StoryData.Spine spine in scenario.spines.Values) {
            spine.LoadAsset(loader);
        }

        foreach(StoryData.Image image in scenario.images.Values) {
            StoryImage frame = CreateStoryImageFrame();
            frame.Init(loader, image, images.Count);
            image.frame = frame;
            images.Add(frame);
        }

        foreach (string voice in scenario.voice) {
            AudioClip clip = loader.LoadObject("voice/" + voice, voice) as AudioClip;
            // Voice names must be unique, since Dictionary.Add throws on a repeated key.
            voiceResources.Add(voice, clip);
        }

        SceneRoot root = GetComponent<SceneRoot>();

        foreach(string bgm in scenario.bgms) {
            root.RegistSceneBgm(loader, bgm);
        }

        foreach(string se in scenario.ses) {
            if(MonoSingleton<SoundManager>.instance.ExistSE(se) == false) {
                AudioClip clip = loader.LoadObject("se/" + se, se) as AudioClip;
                seResources.Add(se, clip);
            }
        }

        // The boot parameter's start hook runs after the stage is built and before the first
        // command.
        if(bootParam.onStart != null)
            bootParam.onStart();

        MonoSingleton<SceneManager>.instance.HideLoading();
        PlayNextCommand();
    }

    public void OnRemoveScene()
    {
        MonoSingleton<SoundManager>.instance.StopBGM();
    }

    /// <summary>
    /// Instantiates the prefab as a child of its stage parent and returns the StoryChar component
    /// on it.
    /// </summary>
    private StoryChar CreateStoryCharFrame()
    {
        GameObject obj = NGUITools.AddChild(charStage, charPrefab);
        StoryChar frame = obj.GetComponent<StoryChar>();
        return frame;
    }

    private StoryImage CreateStoryImageFrame()
    {
        GameObject obj = NGUITools.AddChild(imageStage, imagePrefab);
        StoryImage frame = obj.GetComponent<StoryImage>();
        return frame;
    }

    /// <summary>
    /// The area caption label shows only when it is non-empty; it gets a trailing space only when
    /// an area name follows. For example, caption "Area" and name "North" give "Area " and "North".
    /// The table is repositioned after these changes.
    /// </summary>
    private void SetHeader()
    {
        headerUI.chapterCName.text = bootParam.chapterCName;
        headerUI.chapterCaption.text = bootParam.chapterCaption;
        headerUI.chapterTitle.text = bootParam.chapterTitle;
        headerUI.areaCaption.gameObject.SetActive(string.IsNullOrEmpty(bootParam.areaCaption) == false);
        headerUI.areaName.gameObject.SetActive(string.IsNullOrEmpty(bootParam.areaName) == false);
        headerUI.areaCaption.text = bootParam.areaCaption + (string.IsNullOrEmpty(bootParam.areaName) == false ? " " : string.Empty);
        headerUI.areaName.text = bootParam.areaName;
        headerUI.table.Reposition();
    }

    /// <summary>
    /// An explicit next scene takes priority, then the finish callback; otherwise this scene
    /// removes itself.
    /// </summary>
    public void OnEndScenario()
    {
		if(bootParam.nextSceneId != SceneId.None) {
            MonoSingleton<SceneManager>.instance.ChangeScene(bootParam.nextSceneId, bootParam.nextSceneParam);
        } else if(bootParam.onFinished != null) {
            bootParam.onFinished.Invoke();
        } else {
			SceneId sceneId = GetComponent<SceneRoot>().sceneId;
            MonoSingleton<SceneManager>.instance.RemoveScene(sceneId);
        }
    }

    /// <summary>
    /// Guards run first: an open log, a shown button, or any stage effect, camera move or character
    /// still in progress makes a tap do nothing.
    /// </summary>
    public void OnClickBackground()
    {
        if(disableSkip)
            return;
        if(logBoard.isShow())
            return;
        if(enableButton)
            return;
        if(stageEffect.IsProgress() || stageCamera.IsProgress())
            return;
        foreach(StoryChar ch in chars) {
            if(ch.IsProgress())
                return;
        }

        // A tap during a skippable wait only cancels the timer and arms advancing, so a second tap
        // is needed to move on.
        if(playStatus == PLAYSTATUS.INVOKE) {
            CancelInvoke("EndWait");
            playStatus = PLAYSTATUS.NONE;
            enableBackgroundClick = true;
        } else if(playStatus == PLAYSTATUS.TEXT) {
            StoryTextBoard board = boards.GetCurrentBoard();
            if(board != null) {
                board.Finish();
            }
        } else if (playStatus == PLAYSTATUS.MONOTEXT) {
            TypewriterEffectEx effect = monoText.gameObject.GetComponent<TypewriterEffectEx>();
            effect.Finish();
        } else if(enableBackgroundClick) {
            MonoSingleton<SoundManager>.instance.StopVoice();
            PlayNextCommand();
        }
    }

    public void OnClickLogSwitch()
    {
        // The active board is hidden while the log is open; OnFinishedLogSwitch shows it again
        // once the log has closed.
        if (logBoard.Toggle()) {
            activeBoard.SetActive(false);
            logBoard.Open();
        } else {
            logBoard.Close();
        }
    }

    public void OnFinishedLogSwitch(bool show)
    {
        if (show) {
            logButtonLabel.text = Localization.Get("CLOSE");
        } else {
            activeBoard.SetActive(true);
            logButtonLabel.text = "LOG";
        }
    }

    /// <summary>
    /// Stops the voice and, when the boot flag asks for it, reports the skip to the server without
    /// waiting for a reply, then ends the scenario at once.
    /// </summary>
    public void OnSkip()
    {
        MonoSingleton<SoundManager>.instance.StopVoice();
        if(bootParam.isNoNeedToCheckSkip) {
            SendSkipScenarioNo();
        }
        OnEndScenario();
    }

    private void SendSkipScenarioNo()
    {
        ProtocolService.DefaultService service = new ProtocolService.DefaultService();
        service.url = MonoSingleton<ProtocolManager>.instance.isTutorial ? "tutorial/story/checkskip/" : "story/checkskip/";
        service.request.param.Add("name", bootParam.scenarioName);
        service.isLoading = false;
        ProtocolManager.Request(service);
    }

    /// <summary>
    /// Clearing the click flag first makes taps during the commands that follow do nothing until a
    /// handler re-arms it. Commands then run until one returns false.
    /// </summary>
    private void PlayNextCommand()
    {
        enableBackgroundClick = false;

        if (!hideActiveBoard) {
            activeBoard.SetActive(true);
        }
        monoText.gameObject.SetActive(false);

        do
        {
        }
        while(PlayCommand());
    }

    private bool PlayCommand()
    {
        // A null command means the scenario is finished; returning false ends the loop.
        StoryData.Command cmd = scenario.NextCommand();

        if (cmd == null)
        {
            OnEndScenario();
            return false;
        }

        // "char:move" splits into "char" and "move"; a name with no colon goes to the default
        // handler. Parts after the second are ignored.
        string[] chunk = cmd.name.Split(':');
        if(chunk.Length > 1) {
            switch(chunk[0]) {
                case "char" : return HandleCharacterCommand(chunk[1], cmd);
                case "image": return HandleImageCommand(chunk[1], cmd);
                case "camera": return stageCamera.HandleCommand(chunk[1], cmd);
                // Event commands go to the boot callback along with the scenario's server info,
                // and playback continues at once.
                case "event": {
                        if(bootParam.onEvent != null) {
                            bootParam.onEvent(chunk[1], cmd, scenario.serverInfo);
                        }
                        return true;
                    }
            }

        } else {
            return HandleDefaultCommand(cmd);
        }

        return false;
    }

    /// <summary>
    /// Returns the frame's own continue or pause result. "effect" names its character in the second
    /// target, so it needs at least two targets. A character that cannot be found returns false.
    /// </summary>
    private bool HandleCharacterCommand(string name, StoryData.Command cmd)
    {
        StoryData.Char character = null;

        switch(name) {
            case "effect": {
                    if(cmd.targetList.Count < 2)
                        return false;
                    character = scenario.GetChar(cmd.targetList[1]);
                    break;
                }
            default: {
                    character = scenario.GetChar(cmd.target);
                    break;
                }
        }

        if(character == null)
            return false;
        
        return character.frame.HandleCommand(name, cmd);
    }

    private bool HandleImageCommand(string name, StoryData.Command cmd)
    {
        StoryData.Image image = null;

        switch(name) {
            default: {
                    image = scenario.GetImage(cmd.target);
                    break;
                }
        }

        if(image == null)
            return false;

        return image.frame.HandleCommand(name, cmd);
    }

    /// <summary>
    /// Returning true runs the next command at once; returning false pauses until a callback calls
    /// PlayNextCommand.
    /// </summary>
    private bool HandleDefaultCommand(StoryData.Command cmd)
    {
        switch(cmd.name) {
            case "bg": SetBackground(cmd);
                return true;
            case "bgm":
                MonoSingleton<SoundManager>.instance.PlayBGM(cmd.target);
                return true;
            case "se":
                PlaySE(cmd.target);
                return true;
            case "wait":
                // With noskip "1" the status is not set to INVOKE, so taps cannot cut the wait
                // short; either way EndWait runs after cmd.time seconds.
                if(cmd.args.ContainsKey("noskip") && cmd.args["noskip"] == "1") {
                    enableBackgroundClick = false;
                }
                else {
                    playStatus = PLAYSTATUS.INVOKE;
                }
                Invoke("EndWait", cmd.time);
                return false;
            case "tapwait":
                enableBackgroundClick = true;
                return false;
            case "textwait":
                ShowText(cmd);
                return false;
            case "monowait":
                ShowMonoText(cmd);
                return false;
            // Pauses until OnFinishedStoryExternalEvent is called.
            case "eventwait":
                return false;
            case "filter":
                SetFilter(cmd);
                return true;
            case "flash":
                stageEffect.Flash(cmd);
                return true;
            case "shake":
                stageEffect.Shake(cmd);
                return true;
            case "effect":
                if(cmd.targetType == "spine") {
                    stageEffect.SpineEffect(cmd);
                } else {
                    Effect(cmd);
                }
                return true;
            case "button":
                // The target is a 1-based button number parsed with int.Parse. Playback continues,
                // but background taps stay blocked until the button is clicked.
                storyButton.Show(int.Parse(cmd.target), cmd);
                enableButton = true;
                return true;
            case "foreground":
                // Pauses; OnFinishedSpineForeground or OnTapSpineForeground resumes playback.
                ForegoundEffect(cmd);
                return false;
            case "hide":
                ShowObject(cmd, false);
                return true;
            case "show":
                ShowObject(cmd, true);
                return true;
        }
        return false;
    }

    /// <summary>
    /// Handles the targets "header", "board" and "topui"; any other target does nothing.
    /// </summary>
    private void ShowObject(StoryData.Command cmd, bool show)
    {
        switch(cmd.target) {
            case "header":
                headerObject.SetActive(show);
                break;
            case "board":
                boards.gameObject.SetActive(show);
                // Recorded so PlayNextCommand stops re-showing activeBoard while the boards are
                // hidden.
                hideActiveBoard = !show;
                break;
            case "topui":
                topUIObject.SetActive(show);
                break;
        }
    }

    /// <summary>
    /// A "bg" target shows a static texture and hides the spine background; a "spine" target does
    /// the reverse. A spine name that cannot be found leaves the background unchanged.
    /// </summary>
    private void SetBackground(StoryData.Command cmd)
    {
        if(cmd.targetType == "bg") {
            spineBackground.gameObject.SetActive(false);
            bgTexture.gameObject.SetActive(true);
            string id = cmd.target;
            if(bootParam.debugBg != 0) {
                // Same override as in OnReceiveStory, so the texture comes from the one bundle
                // that was loaded.
                id = bootParam.debugBg.ToString();
            }
            Texture2D texture = loader.LoadObject("story/bg/story_bg_" + id, "bg.png") as Texture2D;
            bgTexture.mainTexture = texture;
            // The widget takes the texture's pixel size, so backgrounds show at their native size.
            bgTexture.width = texture.width;
            bgTexture.height = texture.height;
        } else if(cmd.targetType == "spine") {
            StoryData.Spine spine = scenario.GetSpine(cmd.target);
            if (spine == null)
                return;

            // create
            spineBackground.Create(spine.spineAsset);
            spineBackground.FlipX = (cmd.args.ContainsKey("flip") && cmd.args["flip"] == "1");
            spineBackground.renderer.sortingLayerName = "Stage";
            spineBackground.sortingOrder = (int)STAGEORDER.BACKGROUND;
            spineBackground.gameObject.transform.localPosition = new Vector3(cmd.pos.x, cmd.pos.y, 0);
            bgTexture.gameObject.SetActive(false);
            spineBackground.gameObject.SetActive(true);
            // A single animation loops. With several, the first plays once, the middle ones queue
            // once each and the last loops. For example, ["in","idle"] plays "in" and then loops
            // "idle"; an empty list sets no animation.
            if(cmd.anims.Count == 1) {
                spineBackground.SetAnimation(cmd.anims[0], true);
            } else {
                for(int i=0; i<cmd.anims.Count; i++) {
                    string animName = cmd.anims[i];
                    if(i==0) {
                        spineBackground.SetAnimation(animName, false);
                    } else if(i+1 < cmd.anims.Count) {
                        spineBackground.AddAnimation(animName, false, 0);
                    } else {
                        spineBackground.AddAnimation(animName, true, 0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called by the Invoke timer from a "wait" command, unless a tap cancels it first.
    /// </summary>
    private void EndWait()
    {
        playStatus = PLAYSTATUS.NONE;
        PlayNextCommand();
    }

    /// <summary>
    /// Resolves the speaker, moves that character forward and the others back, then types the text
    /// on a fresh board and logs it. A target that is no character leaves currentChar null, so
    /// every character steps back and cname alone names the speaker.
    /// </summary>
    private void ShowText(StoryData.Command cmd)
    {
        playStatus = PLAYSTATUS.TEXT;

        StoryData.BOXTYPE boxType = cmd.boxType;

        string characterName = string.Empty;
        StoryData.Char character = scenario.GetChar(cmd.target);
        if(character == null) {
            currentChar = null;
            characterName = cmd.cname;
        } else {
            currentChar = character.frame;
            // Only the first animation plays while typing; FinishedShowText plays the rest.
            if(cmd.anims.Count > 0) {
                currentChar.SetAnimation(cmd.anims[0]);
            }
            characterName = string.IsNullOrEmpty(cmd.cname) ? character.name : cmd.cname;
            // BOXTYPE.NONE on the command falls back to the character's own box type.
            if(boxType == StoryData.BOXTYPE.NONE) {
                boxType = currentChar.GetBoxType();
            }
        }

        foreach (StoryChar ch in chars)
        {
            if(currentChar == ch) {
                ch.StepForward();
            } else {
                ch.StepBack();
            }
        }

        string text = ConvertTextData(cmd.text);

        StoryTextBoard empty = boards.GetEmptyBoard();
        empty.onFinishedTypewrite = FinishedShowText;
        empty.Typewrite(characterName, text, cmd, boxType);

        logBoard.AddLog(characterName, text, cmd.voice, boxType);

        PlayVoice(cmd);
   }

    /// <summary>
    /// Replaces every "{%NAME%}" with the player's user name.
    /// </summary>
    private string ConvertTextData(string src)
    {
        string text = src.Replace("{%NAME%}", MonoSingleton<DataManager>.instance.GetUserName());
        return text;
    }

	/// <summary>
	/// Shows text over the whole stage in place of the text board. "cps" and "size" go through
	/// int.Parse, so non-numeric values throw; absent values fall back to 20 and 26. Alignment
	/// defaults to left.
	/// </summary>
	private void ShowMonoText(StoryData.Command cmd)
	{
        playStatus = PLAYSTATUS.MONOTEXT;

        activeBoard.SetActive(false);

        monoText.gameObject.SetActive(false);
        monoText.text = cmd.text;
        TypewriterEffectEx effect = monoText.gameObject.GetComponent<TypewriterEffectEx>();
        monoText.gameObject.SetActive(true);
        effect.charsPerSecond = cmd.args.ContainsKey("cps") ? int.Parse(cmd.args["cps"]) : defaultCharsParSecond;
        monoText.fontSize = cmd.args.ContainsKey("size") ? int.Parse(cmd.args["size"]) : defaultFontSize;
		monoText.alignment = cmd.GetTextAlignOption(NGUIText.Alignment.Left);

        effect.ResetToBeginning();

        PlayVoice(cmd);
      
        waitTextFinished = true;
	}

    /// <summary>
    /// Commands with no voice play nothing.
    /// </summary>
    private void PlayVoice(StoryData.Command cmd)
    {
        if(string.IsNullOrEmpty(cmd.voice) == false) {
            PlayVoice(cmd.voice);
        }        
    }

    /// <summary>
    /// Names that were not cached in OnLoadAsset are skipped silently.
    /// </summary>
    private void PlayVoice(string voice)
    {
        if (voiceResources.ContainsKey(voice)) {
            MonoSingleton<SoundManager>.instance.PlayVoice(voiceResources[voice]);
        }        
    }

    /// <summary>
    /// Prefers a clip this scene loaded; otherwise SoundManager plays the SE by name.
    /// </summary>
    private void PlaySE(string se)
    {
        if (seResources.ContainsKey(se)) {
            MonoSingleton<SoundManager>.instance.PlaySE(seResources[se]);
        } else {
            MonoSingleton<SoundManager>.instance.PlaySE(se);
        }
    }

    /// <summary>
    /// An empty type or target clears the filter. A non-spine type, or a spine that cannot be
    /// found, leaves it as it is. Otherwise the filter gets the same placement and animation scheme
    /// as a spine background, at the FRONTFILTER order.
    /// </summary>
    private void SetFilter(StoryData.Command cmd)
    {
        if(string.IsNullOrEmpty(cmd.targetType) || string.IsNullOrEmpty(cmd.target)) {
            spineFilter.gameObject.SetActive(false);
            return;
        }

        if(cmd.targetType != "spine")
            return;

		StoryData.Spine spine = scenario.GetSpine(cmd.target);
		if (spine == null)
			return;
			
        // create
        spineFilter.Create(spine.spineAsset);
        spineFilter.FlipX = (cmd.args.ContainsKey("flip") && cmd.args["flip"] == "1");
        spineFilter.renderer.sortingLayerName = "Stage";
        spineFilter.sortingOrder = (int)STAGEORDER.FRONTFILTER;
        spineFilter.gameObject.transform.localPosition = new Vector3(cmd.pos.x, cmd.pos.y, 0);
        spineFilter.gameObject.SetActive(true);
        if(cmd.anims.Count == 1) {
            spineFilter.SetAnimation(cmd.anims[0], true);
        } else {
            for(int i=0; i<cmd.anims.Count; i++) {
                string animName = cmd.anims[i];
                if(i==0) {
                    spineFilter.SetAnimation(animName, false);
                } else if(i+1 < cmd.anims.Count) {
                    spineFilter.AddAnimation(animName, false, 0);
                } else {
                    spineFilter.AddAnimation(animName, true, 0);
                }
            }
        }
    }

    /// <summary>
    /// Plays a spine on the "UI" layer while playback waits. A scale of 0 means 1. Every queued
    /// animation forwards spine events, but only the last one signals completion; with no
    /// animations the finish handler runs at once.
    /// </summary>
    private void ForegoundEffect(StoryData.Command cmd)
    {
        if(cmd.targetType != "spine")
            return;

		StoryData.Spine spine = scenario.GetSpine(cmd.target);
		if (spine == null)
			return;

        // create
        spineForeground.Create(spine.spineAsset);
        spineForeground.FlipX = (cmd.args.ContainsKey("flip") && cmd.args["flip"] == "1");
        spineForeground.renderer.sortingLayerName = "UI";
        spineForeground.sortingOrder = (int)STAGEORDER.BACKGROUND;
        spineForeground.gameObject.transform.localPosition = new Vector3(cmd.pos.x, cmd.pos.y, 0);
        spineForeground.gameObject.SetActive(true);
        float scale = cmd.scale != 0 ? cmd.scale : 1.0f;
        spineForeground.gameObject.transform.localScale = new Vector3(scale, scale, 1.0f);

        foregroundTapNextAnim = cmd.args.ContainsKey("tapnext") ? cmd.args["tapnext"] : string.Empty;

        // play animation
        Spine.TrackEntry track = null;
        for(int i=0; i<cmd.anims.Count; i++) {
            string animName = cmd.anims[i];
            if(i==0) {
                track = spineForeground.SetAnimation(animName, false);
            } else {
                track = spineForeground.AddAnimation(animName, false, 0);
            }

            if(track != null) {
                track.Event += OnEventSpineEvent;
            }
        }
        if(track != null) {
            track.Complete += OnFinishedSpineForeground;
        } else {
            OnFinishedSpineForeground(null, 0, 0);
        }
    }

    /// <summary>
    /// Works only after a "tapnext" loop has started. It hides the spine and resumes playback.
    /// </summary>
    public void OnTapSpineForeground()
    {
        if(enableForegroundClick) {
            enableForegroundClick = false;
            spineForeground.gameObject.SetActive(false);
            PlayNextCommand();
        }
    }

    /// <summary>
    /// With a "tapnext" animation, it loops that animation and waits for a tap, clearing the name
    /// so the wait happens once per command. Otherwise it hides the spine and resumes.
    /// </summary>
    private void OnFinishedSpineForeground(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        if(string.IsNullOrEmpty(foregroundTapNextAnim) == false) {
            spineForeground.SetAnimation(foregroundTapNextAnim, true);
            enableForegroundClick = true;
            foregroundTapNextAnim = string.Empty;
        } else {
            spineForeground.gameObject.SetActive(false);
            PlayNextCommand();
        }
    }

    /// <summary>
    /// The event's string form carries the action: "voice_abc" plays voice "abc", "se_hit" plays SE
    /// "hit", and other events are ignored.
    /// </summary>
    private void OnEventSpineEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        string eventName = e.ToString();
        if (eventName.StartsWith("voice_")) {
            string voiceId = eventName.Substring("voice_".Length);
            PlayVoice(voiceId);
        } else if (eventName.StartsWith("se_")) {
            string se = eventName.Substring("se_".Length);
            PlaySE(se);
        }
    }

    private void Effect(StoryData.Command cmd)
    {
        float time = (cmd.time != 0)  ? cmd.time : 1.0f;
        // Unknown targets do nothing.
        switch(cmd.target) {
            case "fill": stageEffect.Fill(cmd); break;
            case "wipe_out": stageEffect.WipeOut(cmd); break;
            case "wipe_in": stageEffect.WipeIn(cmd); break;
            case "fade_out": stageEffect.FadeOut(cmd); break;
            case "fade_in": stageEffect.FadeIn(cmd); break;
        }
    }

    /// <summary>
    /// Called when a text board finishes typing. The rest of the text command's animations then
    /// play; for example, ["talk","smile","idle"] plays "talk" while typing and then
    /// "smile","idle". CurrentCommand is still the text command because playback paused on it.
    /// Advancing is then armed for the next tap.
    /// </summary>
    public void FinishedShowText()
    {
        if (currentChar != null)
        {
            StoryData.Command cmd = scenario.CurrentCommand();
            if(cmd != null && cmd.anims.Count > 1) {
                currentChar.SetAnimation(cmd.anims.GetRange(1, cmd.anims.Count - 1));
            } else {
                currentChar.SetDefaultAnimation();
            }
            currentChar = null;
        }

        enableBackgroundClick = true;
        playStatus = PLAYSTATUS.NONE;
    }

	/// <summary>
	/// Acts only once after ShowMonoText, arming the next tap to advance.
	/// </summary>
	public void FinishedShowMonoText()
	{
        if(waitTextFinished) {
            enableBackgroundClick = true;
            playStatus = PLAYSTATUS.NONE;
            waitTextFinished = false;
        }
	}

    /// <summary>
    /// Unblocks background taps, hides the button and resumes playback.
    /// </summary>
    public void OnClickStoryButton()
    {
        enableButton = false;
        storyButton.Hide();
        PlayNextCommand();
    }

    /// <summary>
    /// Resumes playback after an "eventwait" pause.
    /// </summary>
    public void OnFinishedStoryExternalEvent(object obj)
    {
        PlayNextCommand();
    }

    public void OnTapSkip()
    {
        // Shows the confirm dialog; OnTapSkipOK skips and OnTapSkipCancel closes it.
        skipConfirm.SetActive(true);
    }

    public void OnTapSkipOK()
    {
        OnSkip();
    }

    public void OnTapSkipCancel()
    {
        skipConfirm.SetActive(false);
    }
}
