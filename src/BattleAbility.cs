using UnityEngine;

public class BattleAbility : MonoBehaviour {

	public OnFinished	onFinish;		///遷移後に呼ばれるコールバック
	public UIAnimation	anim;			///アニメーション
	public GameObject	typeContainer;	///スキル種類コンテナー
	public UISprite		typeSprite;		///スキル種類スプライト
	public float		delay;			///待ち時間

	/// <summary>
	/// 反転
	/// </summary>
	/// <value><c>true</c> if flip; otherwise, <c>false</c>.</value>
	public bool flip{ set { this.typeContainer.transform.localScale = value ? new Vector3(-1f, 1f, 1f) : Vector3.one; } }
	/// <summary>
	/// 種類
	/// </summary>
	/// <value>The type.</value>
	public BattleData.ABILITYTYPE	type{ set { this.typeSprite.spriteName =  "bdg_" + ((int)value).ToString(); } }

	private void Start()
	{
		this.anim.gameObject.SetActive (false);
		// Execute runs by name through Invoke, so renaming it breaks the delay path.
		if( 0.0f < this.delay) this.Invoke ("Execute", this.delay);
		else this.Execute();
	}

	///実行
	private void Execute()
	{
		this.anim.gameObject.SetActive (true);
		this.anim.Play (true);
	}

	/// <summary>
	/// 終了検知
	/// </summary>
	public void OnHide()
	{
		// onFinish runs after deactivation but before Destroy, so the callback still sees the
		// object.
		this.gameObject.SetActive (false);
		if (null != this.onFinish) this.onFinish ();
		Destroy (this.gameObject);
	}

	/// @delegate void OnFinished();
	/// 終了時のコールバック
	public delegate void OnFinished();
}
