/*
 * Lets enum fields carry text attributes and reads them back by position. ToText finds the field
 * named for an enum value, sorts its TextAttributes by id, and returns the one at index. It falls
 * back to the first attribute, or to an empty string when there is none or the lookup throws. The
 * localized variant resolves its text through Localization on first read and caches it.
 */
using System;
using System.Reflection;

[AttributeUsage(AttributeTargets.Field, AllowMultiple=true)]
public class TextAttribute : Attribute, IComparable
{
	protected string _text;
	protected int _id;

	public TextAttribute(string text, int id = 0)
	{
		_text = text;
		_id = id;
	}

	public virtual string text
	{
		get { return _text; }
	}

	public int id
	{
		get { return _id; }
	}

	public int CompareTo(object obj)
	{
		// Sorting by id difference puts lower ids first, so index 0 is the attribute with the
		// smallest id.
		return _id - ((TextAttribute)obj).id;
	}
}

public class LocalizeTextAttribute : TextAttribute
{
	private string stringCache = null;

	public LocalizeTextAttribute(string text, int id = 0) : base(text, id) { }

	public override string text { get { return stringCache ?? (stringCache = Localization.Get(_text)); } }
}

public static class EnumExtention
{
	public static string ToText(this Enum value, int index = 0)
	{
		try
		{
			System.Type type = value.GetType();
			// A value with no named member, such as combined flags, yields no name and returns an
			// empty string.
			string name = Enum.GetName(type, value);
			if (!string.IsNullOrEmpty(name))
			{
				FieldInfo fieldInfo = type.GetField(name);
				if (fieldInfo != null)
				{
					TextAttribute[] attributes = (TextAttribute[])fieldInfo.GetCustomAttributes(typeof(TextAttribute), false);
					if (attributes != null)
					{
						if (attributes.Length > 1)
						{
							Array.Sort(attributes);
						}
						if (attributes.Length > index)
						{
							return attributes[index].text;
						}
						else if (attributes.Length > 0)
						{
							return attributes[0].text;
						}
					}
				}
			}
		}
		catch (Exception)
		{
		}
		return string.Empty;
	}
}
