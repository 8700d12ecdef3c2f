/// <summary>
/// キャラクターアニメーションの一覧
/// </summary>
public enum CHRANIM
{
    /// <summary>
    /// 無し
    /// </summary>
    [CharaAnimAttribute("")]
    NONE,

    /// <summary>
    /// 待機
    /// </summary>
    [CharaAnimAttribute("idle")]
    IDLE,

    /// <summary>
    /// 泣く
    /// </summary>
    [CharaAnimAttribute("wait")]
    WAIT,

    /// <summary>
    /// 駆ける
    /// </summary>
    [CharaAnimAttribute("run")]
    RUN,

    /// <summary>
    /// Values are implicit and follow declaration order, so inserting an entry shifts every later
    /// value; add new ones at the end.
    /// </summary>
    [CharaAnimAttribute("dead")]
    DEAD,

    [CharaAnimAttribute("damage")]
    DAMAGE,

    /// <summary>
    /// 照準
    /// </summary>
    [CharaAnimAttribute("aim")]
    AIM,

    /// <summary>
    /// 照準ループ
    /// </summary>
    [CharaAnimAttribute("aim_loop")]
    AIM_LOOP,

    /// <summary>
    /// アリア準備
    /// </summary>
    [CharaAnimAttribute("aria_in")]
    ARIA_IN,

    /// <summary>
    /// アリアループ
    /// </summary>
    [CharaAnimAttribute("aria_loop")]
    ARIA_LOOP,

    /// <summary>
    /// アリア
    /// </summary>
    [CharaAnimAttribute("aria")]
    ARIA,

    /// <summary>
    /// The attribute string names the animation clip this entry plays, so renaming a clip means
    /// updating it here.
    /// </summary>
    [CharaAnimAttribute("attack")]
    ATTACK,

    [CharaAnimAttribute("ability")]
    ABILITY,

    /// <summary>
    /// 変身_開始
    /// </summary>
    [CharaAnimAttribute("trans_in")]
    TRANS_IN,

    /// <summary>
    /// 変身_ループ
    /// </summary>
    [CharaAnimAttribute("trans_loop")]
    TRANS_LOOP,

    /// <summary>
    /// 変身_終了
    /// </summary>
    [CharaAnimAttribute("trans_out")]
    TRANS_OUT,
}
