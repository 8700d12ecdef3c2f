/*
 * Binds a text input to one QuestionData. Init stores the question, shows the field and fills in
 * any saved answer. Record checks the typed text against the question's limit and only on success
 * saves it. It returns an empty string on success and a localized message on failure.
 */
using UnityEngine;

namespace UserEnquete
{
	/// <summary>
	/// ユーザーアンケートの回答の種類がTextの際のフィールド
	/// </summary>
	internal class UserEnqueteAnswerTextField : MonoBehaviour
	{
		[SerializeField]
		private UIInputEx input;


		QuestionData data;


		/// <summary>
		/// 回答している
		/// </summary>
		internal bool isAnswered
		{
			get { return !string.IsNullOrEmpty(input.value); }
		}


		/// <summary>
		/// 初期化処理
		/// </summary>
		internal void Init(QuestionData data)
		{
			this.data = data;
			gameObject.SetActive(true);

			//TextFieldの初期化
			input.value = !string.IsNullOrEmpty(data.userAnswerText) ? data.userAnswerText : string.Empty;
		}


		/// <summary>
		/// 回答結果を記録する
		/// </summary>
		/// <returns>失敗した場合の理由</returns>
		internal string Record()
		{
			// Example: with limit 10 and 12 typed characters the message is returned and nothing
			// is saved; with limit 0 any length is accepted.
			if (data.limit != 0 && data.limit < input.value.Length)
			{
				return Localization.Format("UENQ_TEXT_LIMIT_FORMAT", data.limit, input.value.Length);
			}
			data.SetAnswer(input.value);
			return string.Empty;
		}
	}
}
