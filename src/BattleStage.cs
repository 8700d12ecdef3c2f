using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BattleStage : MonoBehaviour
{
	public delegate void InvokeDelegate();

	const float TARGETCURSORWAIT	= 0.3f;
	const float SKILLWAIT			= 0.2f;
	const float ARIAWAIT			= 0.5f;
	const float ZOOMOUTWAIT			= 0.7f;
	const float NEXTACTIONWAIT		= 0.2f;

	const int	AREASORTORDER		= 500;
	static Color charColor			= new Color(0.4f, 0.4f, 0.4f, 1f);
	static Color auraColor			= new Color(0.2f, 0.2f, 0.2f, 0.5f);

	// 変数宣言 -------------------------------------------------------------

	BattleAnimation battle;
	BattleData.BattleParam battleparam;
	BattleData.BattleAction currentaction;
	BattleData.BattleAction nextaction;
	float currentScale = 1f;

	int stageEffect;
	int areaAnim;
	int areaEffect;
	int actionIndex;
	bool enableSkip;
	bool enableSkipTurn;
	bool sourceAction;
	bool targetAction;
	bool is_aria;
	bool is_attack;
	bool is_shaked;
	bool is_dying;
	bool is_finwait;
	bool is_whiteout;
	BattleCharacter current;
	bool showText;
	bool changeColor;

	public FlashEffect flashEffect;

	event InvokeDelegate onInvoke;

	public bool isSkip;
	public float skipDelay;


	// セットアップ ---------------------------------------------------------
	public void Setup()
	{
		currentScale = 1f;
	}
	
	// 行動初期化 -----------------------------------------------------------
	public bool Init()
	{
		actionIndex    = 0;
		enableSkip     = true;
		enableSkipTurn = true;

		isSkip		= false;
		skipDelay	= 0f;

		currentaction = battle.curret_action;
		if(currentaction != null){
			battleparam   = currentaction.prms[actionIndex];
			nextaction    = battle.NextAction();
			
			current = (currentaction.is_player) ? battle.players[currentaction.index] : battle.enemies[currentaction.index];
	
			return true;
		}
		return false;
	}

	// ステート開始 ---------------------------------------------------------
	public void OnStateEnter(BattleAnimation _battle)
	{
		battle = _battle;
		if(!Init()){
			return;
		}
		is_aria  = false;
		is_attack = false;
		is_dying = false;
		is_finwait = false;
		is_whiteout = false;
		changeColor = false;

		stageEffect = currentaction.stageEffect;
		areaAnim    = currentaction.areaAnim;
		areaEffect  = currentaction.areaEffect;

		// 必殺時はアニメのミックスしない
		foreach(BattleCharacter ch in battle.players.Values){
			ch.defaultMix = 0f;
		}
		foreach(BattleCharacter ch in battle.enemies.Values){
			ch.defaultMix = 0f;
		}

		ShowTitle(currentaction.phase);
	}

	// 開始タイトル
	void ShowTitle(int id)
	{
		if(battle.titleEffect.Play(id, TitleEffectFinished)){
			battle.PlaySE(BattleAnimation.SEID.BATTLE_START);
		}
		else {
			TitleEffectFinished(id);
		}
	}
	public void TitleEffectFinished(int id)
	{
		current.is_cursor = true;
		current.SetMotion(CHRANIM.AIM, false, OnAriaStartEvent);
		current.AddMotion(CHRANIM.AIM_LOOP, true);
		current.Step(true);

		invoke(ActiveCursorWait, SKILLWAIT);
	}
	void ActiveCursorWait()
	{
		if(current.is_die && current.is_suspend){
			DelayWakeup(current);
		}

		// スロット演出
		if(battle.enableSlot && currentaction.slotID >= 0){
			SetColor();

			List<BattleSlot.SkillData> datas = new List<BattleSlot.SkillData>();
			foreach(int skillID in current.Data.slot){
				MasterData.Skill skill = DataManager.instance.GetSkill(skillID);
				if(skill != null){
					datas.Add(new BattleSlot.SkillData(skill));
				}
				else {
					datas.Add(null);
				}
			}
			battle.slot.StartSlot(battle, OnSlotFinished, datas, currentaction.slotID, current);
		}
		else {
			OnSlotFinished();
		}
	}
	void OnSlotFinished()
	{
		current.ShowAbilityEffect(currentaction.actType, PlayEffect);
	}

	// 必殺演出
	void PlayEffect()
	{
		if(stageEffect == 1){
			battle.stageEffect.ZoomIn(PlaySkill, current, 0.2f);
			SetColor();
		}
		else if(stageEffect == 2){
			battle.StartCutin(PlaySkill, current, currentaction.cutin);
			ClearColor();
		}
		else {
			PlaySkill();
			ClearColor();
		}
	}
	void SetColor()
	{
		if(!changeColor){
			foreach(BattleCharacter ch in battle.players.Values){
				if(ch == current){	// 暗くならないキャラ
					ch.SetColor(Color.white, Color.white);
				}
				else {
					ch.SetColor(charColor, auraColor, 0.25f);
				}
			}
			foreach(BattleCharacter ch in battle.enemies.Values){
				if(ch == current){	// 暗くならないキャラ
					ch.SetColor(Color.white, Color.white);
				}
				else {
					ch.SetColor(charColor, auraColor, 0.25f);
				}
			}
			battle.stageEffect.Fade(false);
			changeColor = true;
		}
	}
	void ClearColor()
	{
		if(changeColor){
			foreach(BattleCharacter ch in battle.players.Values){
				ch.SetColor((ch.is_die)? BattleCharacter.deadColor : Color.white, Color.white);
			}
			foreach(BattleCharacter ch in battle.enemies.Values){
				ch.SetColor((ch.is_die)? BattleCharacter.deadColor : Color.white, Color.white);
			}
			battle.stageEffect.Fade(true);
			changeColor = false;
		}
	}

	// 必殺効果
	void PlaySkill()
	{
		// 効果表示
		if(currentaction.skillID > 0){
			BattleSkillInfo skill = (current.is_player)? battle.player_skill : battle.enemy_skill;
			skill.SetSkill(currentaction, current, battle.popupPanel);

			if(currentaction.success){
				battle.PlaySE(BattleAnimation.SEID.SKILLSUCCESS);
			}
			if(currentaction.cancel){
				battle.PlaySE(BattleAnimation.SEID.SKILLCANCEL);
			}

			if(battle.stageEffect.is_zoomin){
				SkillWait();
			}
			else {
				invoke(SkillWait, SKILLWAIT);
			}
		}
		else {
			is_attack = true;
			if(currentaction.voice != 0){
				battle.PlayVoice(current.Data.mid, currentaction.voice);
			}
			SetTargetCursor(true);
			invoke(TargetCursorWait, TARGETCURSORWAIT);
		}
	}
	
	// 必殺前振り開始
	void SkillWait()
	{
		sourceAction = true;
		current.SetMotion(CHRANIM.ARIA_IN, false, OnAriaStartEvent);
		current.AddMotion(CHRANIM.ARIA_LOOP, true);

		if(!currentaction.success && !currentaction.cancel){
			battle.PlaySE(BattleAnimation.SEID.ARIA);
		}
		if(currentaction.voice != 0){
			battle.PlayVoice(current.Data.mid, currentaction.voice);
		}
		invoke(AriaWait, ARIAWAIT);
	}
	void AriaWait()
	{
		OnAriaStartComplete(current, BattleCharacter.ANIMTYPE.CHARACTER, null);
	}
	void OnAriaStartEvent(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param, Spine.Event e)
	{
		switch(e.ToString()){
			case "se":		// 再生中
				break;
			case "source":		// 必殺エフェクト
				if(sourceAction){
					current.StartSkillEffect(currentaction.effect);
					sourceAction = false;
				}
				break;
		}
	}
	void OnAriaStartUnderEffectEvent(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param, Spine.Event e)
	{
		switch(e.ToString()){
			case "se":		// 再生中
				break;
		}
	}
	void OnAriaStartComplete(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param)
	{
		if(stageEffect == 1){
			invoke(OnZoomOutWait, ZOOMOUTWAIT);
		}
		else {
			OnZoomOut();
		}
	}
	void OnZoomOutWait()
	{
		battle.stageEffect.ZoomOut(OnZoomOut, 0.07f);
	}
	void OnZoomOut()
	{
		ClearColor();
		sourceAction = true;
		targetAction = true;

		// 逃げられたら戻す
		if(nextaction == null){
			Dictionary<int, BattleCharacter> opponents = (current.is_player)? battle.enemies : battle.players;
			foreach(BattleCharacter ch in opponents.Values){
				ch.is_alive = !ch.is_die;
			}

			foreach(BattleData.BattleTarget target in battleparam.target){
				BattleCharacter opponet = target.is_player? battle.players[target.index] : battle.enemies[target.index];
				if(opponet.Data.hp - target.value <= 0){
					opponet.is_alive = false;
				}
			}
		}

		is_aria = true;

		if(areaEffect == 0){
			SetTargetCursor(true);
		}

		invoke(TargetCursorWait, TARGETCURSORWAIT);
	}
	void TargetCursorWait()
	{
		if(currentaction.skillID > 0){		// 必殺の死亡
			if(current.is_die){
				current.SetMotion(CHRANIM.ARIA, false, OnAriaEvent, OnAriaComplete);
				current.AddMotion(CHRANIM.DEAD, false, 0f, OnDeadMotionEventDefault, OnDeadMotionCompleteDefault);
				current.died = true;
			}
			else {
				AriaTarget();
			}
		}
		else {
			try {
				if(currentaction.motion.move == 1){
					BattleData.BattleTarget target = battleparam.target[0];
					BattleCharacter opponent = target.is_player? battle.players[target.index] : battle.enemies[target.index];
					battle.sortOrder = true;
					invoke(AttackTarget, current.Move(opponent));
				}
				else {
					AttackTarget();
				}
			}
			catch (Exception){
				AttackTarget();
			}
		}
	}
	void AttackTarget()
	{
		sourceAction = true;
		targetAction = true;

		current.SetMotion(CHRANIM.ATTACK, false, OnAttackEvent, OnAttackComplete);
		current.AddMotion(CHRANIM.WAIT, true);
	}

	void OnAttackEvent(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param, Spine.Event e)
	{
		switch(e.ToString()){
			case "se":		// 再生中
				break;
			case "source":		// 攻撃したとき
				if(sourceAction){
					sourceAction = false;
				}
				break;
			case "target":		// 攻撃されたとき
				if(targetAction){
				bool mytarget = false;
					foreach(BattleData.BattleTarget target in battleparam.target){
						BattleCharacter character2 = target.is_player? battle.players[target.index] : battle.enemies[target.index];
						if(character2 == current){
							mytarget = true;
							break;
						}
					}
					if(!mytarget){
						StartTargetEffect();
						targetAction = false;
					}
				}
				break;
		}
	}
	void OnAttackComplete(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param)
	{
		is_attack = false;

		if(targetAction){
			StartTargetEffect();
			targetAction = false;
		}
		if(currentaction.motion.move == 1){
			invoke(CheckFinish, current.Move());
		}
		else {
			invoke(CheckFinish, current.Step(false));
		}
	}

	void AriaTarget()
	{
		sourceAction = true;
		targetAction = true;

		if(currentaction.motion.type == BattleData.MOTIONTYPE.SKIP){
			OnAriaComplete(current, BattleCharacter.ANIMTYPE.CHARACTER, null);
		}
		else
		if(currentaction.motion.type == BattleData.MOTIONTYPE.MAGIC){
			current.SetMotion(CHRANIM.ARIA, false, OnAriaEvent, OnAriaComplete);
			current.AddMotion(CHRANIM.WAIT, true);
			battle.PlaySE(BattleAnimation.SEID.SKILL);
		}
		else {
			current.SetMotion(CHRANIM.ATTACK, false, OnAriaEvent, OnAriaComplete);
			current.AddMotion(CHRANIM.WAIT, true);
		}
	}
	void OnAriaEvent(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param, Spine.Event e)
	{
		switch(e.ToString()){
			case "se":		// 再生中
				break;
			case "source_out":		// 必殺エフェクト終了
				if(sourceAction){
					character.EndSkillEffect(currentaction.effect);
					sourceAction = false;
				}
				break;
			case "target":		// 必殺エフェクト
				if(targetAction && areaEffect == 0){
					bool mytarget = false;
					foreach(BattleData.BattleTarget target in battleparam.target){
						BattleCharacter character2 = target.is_player? battle.players[target.index] : battle.enemies[target.index];
						if(character2 == current){
							mytarget = true;
							break;
						}
					}
					if(!mytarget){
						StartTargetEffect();
						targetAction = false;
					}
				}
				break;
		}
	}
	void OnAriaComplete(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param)
	{
		if(sourceAction){
			character.EndSkillEffect(currentaction.effect);
			sourceAction = false;
		}
		if(targetAction){
			if(areaEffect == 0){
				StartTargetEffect();
			}
			targetAction = false;
		}
		invoke(AriaFinish, current.Step(false));
	}
	void AriaFinish()
	{
		is_aria  = false;

		if(targetAction){
			if(stageEffect == 0 && areaEffect == 0){
				StartTargetEffect();
			}
			targetAction = false;
		}

		Time.timeScale = battle.timeScale;

		if(areaEffect != 0){
			battle.areaEffectAnim.sortingOrder = AREASORTORDER;
			Spine.TrackEntry entry = battle.areaEffectAnim.SetArea(false, areaAnim, 0, areaEffect.ToString("00"));
			if(entry != null){
				entry.Event    += OnAreaEvent;
				entry.Complete += OnAreaComplete;
			}
			else {
				OnAreaComplete(null, 0, 0);
			}
		}
		else {
			if(stageEffect != 0){
				if(stageEffect == 1){
					invoke(StartTargetEffect, TARGETCURSORWAIT);
				}
				else {
					StartTargetEffect();
				}
			}
			else {
				CheckFinish();
			}
		}
	}
	void OnAreaEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		switch(e.ToString()){
			case "se":		// 再生中
				break;
		}
	}
	public void OnAreaComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		SetTargetCursor(true);
		invoke(StartTargetEffect, TARGETCURSORWAIT);
	}
	void StartTargetEffect()
	{
		// スキップ防止
		if(!enableSkip){
			CheckFinish();
			return;
		}
		enableSkip = false;

		PlayTargetEffect();
	}

	// 対象エフェクト
	void PlayTargetEffect()
	{
		is_shaked  = false;
		showText  = false;
		is_finwait = false;
		is_whiteout = false;

		battleparam.fire = true;	// 発動

		if(battleparam.target.Count > 0){
			foreach(BattleData.BattleTarget target in battleparam.target){
				BattleCharacter tgt = target.is_player? battle.players[target.index] : battle.enemies[target.index];
				tgt.param = null;
				tgt.is_target = false;
				tgt.effectfinish = false;
				tgt.critical = target.critical;
				tgt.endflg   = target.endflg;
				tgt.dmg_se = target.dmg_se;
				tgt.dmg_voice = target.dmg_voice;
				tgt.tra_se = null;
				tgt.tra_voice = 0;
				tgt.transforming = false;
				tgt.se_enable = false;
				tgt.voice_enable = false;
				tgt.param = target;
				if(target.type == BattleData.ATTACKTYPE.TRANS){
					tgt.transforming = true;
					tgt.se_enable = true;
					tgt.voice_enable = true;
					tgt.tra_se    = target.tra_in_se;
					tgt.tra_voice = target.tra_in_voice;
					tgt.SetTransEffect(target, OnTransEvent, OnTransInComplete);
				}
				else if(currentaction.skillID > 0){
					tgt.SetSkillDamageEffect(target, OnUpperEffectEvent, OnUpperEffectComplete);
				}
				else {
					tgt.SetAttackDamageEffect(target, OnUpperEffectEvent, OnUpperEffectComplete);
				}
				
				if(tgt.IsShowText()){
					showText = true;
				}
			}
		}
		else {
			current.critical  = BattleData.ATTACKSTATE.MISS;
			current.ShowText();
			CheckFinish();
		}
	}
	void OnUpperEffectEvent(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param, Spine.Event e)
	{
		switch(e.ToString()){
			case "se":		// 再生中
				if(character.dmg_se != null){
					foreach(int se in character.dmg_se){
						if(se != 0){
							battle.PlaySE(se);
						}
					}
				}
				if(character.dmg_voice != 0){
					battle.PlayVoice(character.Data.mid, character.dmg_voice);
				}
				break;
			case "noentry":
			case "dmg":
				if(character.is_die){
					if(character.is_revive){
						// 復活
						Spine.TrackEntry entry = character.SetMotion(CHRANIM.DEAD, false, OnDeadMotionEventDefault, OnDeadMotionCompleteDefault);
						if(entry != null){
							entry.time = entry.endTime;
						}
						character.defaultMix = 0.1f;
						character.AddMotion(CHRANIM.WAIT, true);
						character.is_revive = false;
						character.is_die    = false;
						character.died      = false;
					}
					else if(!character.died){
						// 最終的なステータス
						if(nextaction == null){
							is_dying = true;
						}

						// ダメージ状態の途中から死亡させる
						bool skipDamage = false;
						if(character.param != null){
							switch(character.param.type){
							case BattleData.ATTACKTYPE.DAMAGE:
							case BattleData.ATTACKTYPE.CTRL:
							case BattleData.ATTACKTYPE.DOT:
								switch(character.critical){
								case BattleData.ATTACKSTATE.EVADE:
								case BattleData.ATTACKSTATE.MISS:
								case BattleData.ATTACKSTATE.NODMG:
									break;
								default:
									character.SetMotion(CHRANIM.DAMAGE, false, null);
									character.AddMotion(CHRANIM.DEAD, false, 0f, OnDeadMotionEvent, OnDeadMotionComplete);
									skipDamage = true;
									break;
								}
								break;
							}
						}
						if(!skipDamage){
							character.SetMotion(CHRANIM.DEAD, false, OnDeadMotionEvent, OnDeadMotionComplete);
						}
						character.died = true;
					}
					else {
						character.ShowText();
					}
				}
				else if(!character.died && character.param != null){
					switch(character.param.type){
					case BattleData.ATTACKTYPE.DAMAGE:
					case BattleData.ATTACKTYPE.CTRL:
					case BattleData.ATTACKTYPE.DOT:
						switch(character.critical){
						case BattleData.ATTACKSTATE.EVADE:
						case BattleData.ATTACKSTATE.MISS:
						case BattleData.ATTACKSTATE.NODMG:
							break;
						default:
							character.SetMotion(CHRANIM.DAMAGE, false);
							character.AddMotion(CHRANIM.WAIT, true);
							break;
						}
						break;
					}
				}
				if(!is_shaked && battleparam.shake != 0){
					is_shaked = true;
					battle.stageEffect.Shake(0f);
				}
			break;
			case "num":
				character.UpdateHPBar(-1f);
				character.ShowText();
				break;
		}
	}
	void OnTransEvent(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param, Spine.Event e)
	{
		switch(e.ToString()){
			case "se":
				if(character.se_enable){
					character.se_enable = false;
					if(character.tra_se != null){
						foreach(int se in character.tra_se){
							if(se != 0){
								battle.PlaySE(se);
							}
						}
					}
				}
				break;
			case "voice":
				if(character.voice_enable){
					character.voice_enable = false;
					if(character.tra_voice != 0){
						battle.PlayVoice(character.Data.mid, character.tra_voice);
					}
				}
				break;
		}
	}
	void OnTransInComplete(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param)
	{
		character.se_enable = true;
		character.voice_enable = true;
		character.tra_se = character.param.tra_loop_se;
		character.tra_voice = character.param.tra_loop_voice;
		character.SetMotion(CHRANIM.TRANS_LOOP, true, OnTransEvent);

		if(!is_whiteout){
			is_whiteout = true;
			flashEffect.PlayFadeOut(0.4f, 1f, () => {
							invoke(OnWhiteOuntEnd, 1f);
			});
		}
	}
	void OnWhiteOuntEnd()
	{
		foreach(BattleData.BattleTarget target in battleparam.target){
			BattleCharacter tgt = target.is_player? battle.players[target.index] : battle.enemies[target.index];
			if(target.type == BattleData.ATTACKTYPE.TRANS){
				tgt.se_enable = true;
				tgt.voice_enable = true;
				tgt.tra_se    = tgt.param.tra_out_se;
				tgt.tra_voice = tgt.param.tra_out_voice;
				tgt.SetMotion(CHRANIM.TRANS_OUT, false, OnTransEvent, OnTransOutComplete);
				if(tgt.param.c_scale != 0f){
					tgt.SetScale(tgt.param.c_scale);
					tgt.param.c_scale = 0f;
				}
			}
		}
		if(battleparam.s_scale != 0f && battleparam.s_scale != currentScale){
			battle.SetStageScale(battleparam.s_scale);
			currentScale = battleparam.s_scale;
			battleparam.s_scale = 0f;
		}
		if(battleparam.bgm != 0){
			battle.PlayBgm(battleparam.bgm);
			battleparam.bgm = 0;
		}
		if(battleparam.bgid != 0){
			battle.SetBackground(battleparam.bgid.ToString());
			battleparam.bgid = 0;
		}
		if(battleparam.positions != null){
			foreach(BattleData.BattlePosition positoin in battleparam.positions){
				BattleCharacter tgt = positoin.is_player? battle.players[positoin.index] : battle.enemies[positoin.index];
				tgt.Data.pos_y = positoin.y_pos;
				Vector3 pos = tgt.transform.localPosition;
				tgt.transform.localPosition = new Vector3(pos.x, positoin.y_pos, pos.z);
			}
			battleparam.positions = null;
		}

		battle.player_skill.Reposition();
		battle.enemy_skill.Reposition();

		if(is_whiteout){
			is_whiteout = false;
			flashEffect.PlayFadeIn(0.4f, 1f);
		}
	}
	void OnTransOutComplete(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param)
	{
		character.trans = !character.trans;
		character.transforming = false;
		character.SetMotion(CHRANIM.WAIT, true);
		character.effectfinish = true;
		CheckFinish();
	}

	void OnUpperEffectComplete(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param)
	{
		character.effectfinish = true;
		CheckFinish();
	}
	void OnDeadMotionEvent(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param, Spine.Event e)
	{
		// 死亡時の効果音（消滅は含まない）
		if(e.ToString() == "dying"){
			if(character.endflg != 0){
				character.SuspendMotion();
			}
		}
		OnDeadMotionEventDefault(character, type, param, e);
	}
	void OnDeadMotionComplete(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param)
	{
		if(is_dying){
			is_dying = false;
			CheckFinish();
		}
		OnDeadMotionCompleteDefault(character, type, param);
	}
	void OnDeadMotionEventDefault(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param, Spine.Event e)
	{
		// 死亡時の効果音
		if(e.ToString() == "dying"){
			if(!character.is_suspend && character.died){
				character.PlayDead();
			}
		}
		if(e.ToString() == "hpbar_out"){
			character.CheckStatusPanel();
		}
	}
	void OnDeadMotionCompleteDefault(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param)
	{
		character.CheckStatusPanel();
	}
	// ディレイ効果終了（平常状態に戻す）
	void DelayWakeup(BattleCharacter character)
	{
		character.SetMotion(CHRANIM.WAIT, true);
	}

	// 終了
	void EndBattle()
	{
		battle.player_skill.ClearSkill();
		battle.enemy_skill.ClearSkill();
	}
	
	// 終了チャック
	void CheckFinish()
	{
		bool finish = true;

		if(currentaction.motion.move == 1){
			battle.sortOrder = false;
		}

		if(is_dying){
			finish = false;
		}
		if(is_aria){
			finish = false;
		}
		if(is_attack){
			finish = false;
		}
		foreach(BattleData.BattleTarget target in battleparam.target){
			BattleCharacter tgt = target.is_player? battle.players[target.index] : battle.enemies[target.index];
			if(!tgt.effectfinish){
				finish = false;
				break;
			}
		}
		if(finish && !is_finwait){
			is_finwait = true;
			battle.sortOrder = false;

			foreach(BattleData.BattleTarget target in battleparam.target){
				BattleCharacter tgt = target.is_player? battle.players[target.index] : battle.enemies[target.index];
				tgt.UpdateHPBar(-1);
			}

			if(nextaction != null){
				invoke(OnEndAction, NEXTACTIONWAIT);
			}
			else {
				OnEndAction();
			}
		}
	}
	// 行動終了
	void OnEndAction()
	{
		Finished();
	}
	void Finished()
	{
		EndBattle();
		ClearColor();

		actionIndex++;
		if(actionIndex < currentaction.prms.Count){
			battleparam = currentaction.prms[actionIndex];
			PlayTargetEffect();
		}
		else {
			if(currentaction.ailments != null){
				foreach(var ailment in currentaction.ailments){
					if(ailment.almt != null){
						BattleCharacter ch = ailment.is_player? battle.players[ailment.index] : battle.enemies[ailment.index];
						ch.SetStatus(ailment.almt);
					}
				}
			}
			battle.ActionFinish();
		}
	}

	// スキップ
	public void Reset(BattleAnimation battle, BattleData.StatusParam endparam)
	{
		SkipTurn(battle, endparam, false);
		battle.titleEffect.Init();
	}
	
	public void SkipTurn(BattleAnimation battle, BattleData.StatusParam endparam, bool cb = true)
	{
		isSkip = true;

		if(enableSkipTurn){
			enableSkipTurn = false;

			ResetScene();
			EndBattle();

			battle.UpdateOrders();

			float fDelay;

			// HP
			if(endparam != null){
				fDelay = 0f;
				foreach(BattleData.BattlePartyParam p in endparam.players){
					if(AdjustChara(battle.players[p.index], p, fDelay)){
						fDelay += 0.2f;
					}
				}
				if(fDelay > skipDelay){
					skipDelay = fDelay;
				}
				
				fDelay = 0f;
				foreach(BattleData.BattlePartyParam p in endparam.enemies){
					if(AdjustChara(battle.enemies[p.index], p, fDelay)){
						fDelay += 0.2f;
					}
				}
				if(fDelay > skipDelay){
					skipDelay = fDelay;
				}
			}

			foreach(BattleCharacter ch in battle.players.Values){
				ch.skipDelay = 0f;
			}
			foreach(BattleCharacter ch in battle.enemies.Values){
				ch.skipDelay = 0f;
			}

			// 全ターン
			fDelay = 0.2f;
			foreach(BattleData.BattleAction action in battle.actions){
				foreach(BattleData.BattleParam param in action.prms){
					if(param.fire){
						continue;
					}
					foreach(BattleData.BattleTarget target in param.target){
						if(target.value != 0){
							BattleCharacter character = target.is_player? battle.players[target.index] : battle.enemies[target.index];
							switch(target.type){
								case BattleData.ATTACKTYPE.DAMAGE:
								case BattleData.ATTACKTYPE.DOT:
									character.showDamage(target, false, character.skipDelay, true);
									character.skipDelay += fDelay;
									break;

								case BattleData.ATTACKTYPE.HEAL:
									character.showDamage(target, true, character.skipDelay, true);
									character.skipDelay += fDelay;
									break;
							}
						}
					}
				}
			}
			foreach(BattleCharacter ch in battle.players.Values){
				if(ch.skipDelay > skipDelay){
					skipDelay = ch.skipDelay;
				}
			}
			foreach(BattleCharacter ch in battle.enemies.Values){
				if(ch.skipDelay > skipDelay){
					skipDelay = ch.skipDelay;
				}
			}

			if(cb){
				battle.ActionFinish();
			}
		}
	}
	bool AdjustChara(BattleCharacter ch, BattleData.BattlePartyParam p, float delay=0)
	{
		bool dead = false;

		ch.AdjustStatus(p);

		if(ch.is_die){
			if(ch.is_revive){
				// 復活
				ch.SetMotion(CHRANIM.WAIT, true);
				ch.is_revive = false;
				ch.is_die    = false;
				ch.died      = false;
			}
			else if(!ch.died){
				ch.died = true;
				StartCoroutine(CoDeadAnimation(ch, delay));
				dead = true;
			}
			else {
				CHRANIM m = ch.GetMotion();
				if(m != CHRANIM.NONE && m != CHRANIM.DEAD){
					StartCoroutine(CoDeadAnimation(ch, delay));
					dead = true;
				}
			}
		}
		if(ch.transforming){
			ch.transforming = false;
			ch.trans = !ch.trans;
			ch.SetMotion(CHRANIM.WAIT, true);
			if(ch.param != null && ch.param.c_scale != 0f){
				ch.SetScale(ch.param.c_scale);
				ch.param.c_scale = 0f;
			}
		}
		ch.StopSkillEffect();
		return dead;
	}
	IEnumerator CoDeadAnimation(BattleCharacter ch, float delay)
	{
		if(delay > 0f){
			yield return new WaitForSeconds(delay);
		}

		ch.SetMotion(CHRANIM.DEAD, false, OnDeadMotionEventDefault, OnDeadMotionCompleteDefault);
		yield return null;
	}

	void ResetScene()
	{
		Time.timeScale = battle.timeScale;
		battle.sortOrder = false;
		battle.areaEffectAnim.Reset();
		cancelInvoke();
		battle.slot.EndSlot();
		battle.cutin.EndCutin();
		battle.stageEffect.Reset();
		battle.areaEffectAnim.Stop();
		battle.titleEffect.Reset();
		flashEffect.Stop();
	
		is_aria  = false;
		is_attack = false;

		foreach(BattleCharacter ch in battle.players.Values){
			ch.ResetPosition();
			ch.UpdateHPBar(0f);
		}
		foreach(BattleCharacter ch in battle.enemies.Values){
			ch.ResetPosition();
			ch.UpdateHPBar(0f);
		}
		ClearColor();

		SceneManager.instance.enableMotionBlur(false, 2);
	}

	void SetTargetCursor(bool value)
	{
		foreach(BattleData.BattleTarget target in battleparam.target){
			try {
				BattleCharacter character = target.is_player? battle.players[target.index] : battle.enemies[target.index];
				character.is_target = value;
			}
			catch (Exception){
			}
		}
	}

	// インボーク
	void invoke(InvokeDelegate del, float time)
	{
		cancelInvoke();
		onInvoke = del;
		Invoke("OnInvoke", time);
	}
	void cancelInvoke()
	{
		CancelInvoke("OnInvoke");
	}
	void OnInvoke()
	{
		if(onInvoke != null){
			onInvoke();
		}
	}
}
