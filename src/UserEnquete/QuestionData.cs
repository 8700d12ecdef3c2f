/*
 * Builds one questionnaire question from a string-keyed dictionary of values. Every key is
 * optional, so a missing key leaves the default: 0, null, false or an empty option list. Numbers
 * are read from each value's string form, so both numbers and numeric strings parse, but int.Parse
 * throws on anything else. The answer text starts empty and changes only through SetAnswer.
 */
using System.Collections.Generic;

namespace UserEnquete
{
	internal class QuestionData
	{
		internal QuestionData(IDictionary<string, object> data)
		{
			object value;

			//問題番号
			if (data.TryGetValue("no", out value))
			{
				question_no = int.Parse(value.ToString());
			}

			//質問の種類
			if (data.TryGetValue("type", out value))
			{
				// The parsed number is cast without a range check, so any integer is accepted as
				// an EnqueteType.
				enqueteType = (EnqueteType)int.Parse(value.ToString());
			}

			//質問文
			if (data.TryGetValue("question", out value))
			{
				question = value.ToString();
			}

			//予備回答文
			if (data.TryGetValue("options", out value))
			{
				// The value is read as an object array whose items are dictionaries, each turned
				// into one Option in the order given.
				foreach(var item in value as object[])
				{
					options.Add(new Option(item as IDictionary<string, object>));
				}
			}

			//必須質問かどうか
			if (data.TryGetValue("is_required", out value))
			{
				// Only the value 1 makes the question required; 0, 2 or any other number leaves it
				// optional.
				isRequired = int.Parse(value.ToString()) == 1;
			}

			//制限
			if (data.TryGetValue("limit", out value))
			{
				// A limit of 0, including a missing key, is read by the text field as no length
				// limit.
				limit = int.Parse(value.ToString());
			}

			userAnswerText = string.Empty;
		}


		/// <summary>
		/// 質問番号
		/// </summary>
		internal int question_no { get; private set; }


		/// <summary>
		/// 回答の種類
		/// </summary>
		internal EnqueteType enqueteType { get; private set; }


		/// <summary>
		/// 質問文
		/// </summary>
		internal string question { get; private set; }


		/// <summary>
		/// 選択肢
		/// </summary>
		internal List<Option> options = new List<Option>();


		/// <summary>
		/// 制限
		/// </summary>
		internal int limit { get; private set; }


		/// <summary>
		/// 必須質問かどうか
		/// </summary>
		internal bool isRequired { get; private set; }


		/// <summary>
		/// ユーザーの回答テキスト
		/// </summary>
		internal string userAnswerText { get; private set; }


		/// <summary>
		/// 回答の記録
		/// </summary>
		/// <param name="text">回答</param>
		internal void SetAnswer(string text)
		{
			userAnswerText = text;
		}


		/// <summary>
		/// 選択肢の情報
		/// </summary>
		internal class Option
		{
			/// <summary>
			/// Starts false in the constructor and is left for callers to set.
			/// </summary>
			internal bool isSelected;

			internal Option(IDictionary<string, object> data)
			{
				object value;
				if (data.TryGetValue("no", out value))
				{
					no = int.Parse(value.ToString());
				}
				if (data.TryGetValue("desc", out value))
				{
					desc = value.ToString();
				}

				isSelected = false;
			}

			internal int no { get; private set; }
			internal string desc { get; private set; }
		}
	}
}
