/*
 * Fills a player record from a string-keyed dictionary, converting each value it finds with
 * ToString and parsing the numeric fields; keys that are missing leave their field at its default.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Generic;

public class PlayerData
{
	public string uid;
	public string name = string.Empty;
	public int level;
	public int coin;
	public int gran;
	public long exp;
	public long expmax;
	public int qpt;
	public int qptmax;
	public long rectime;
	public int title1;
	public int title2;
	public int naviid;

	public PlayerData(IDictionary<string,object> data)
	{
		// A null dictionary yields an object with an empty name and every other field zero or
		// null.
		if(data == null)	return;

		object fv_obj = null;
		// A present key with a null value throws on ToString, and numeric text that Parse cannot
		// read throws, which aborts construction.
		if(data.TryGetValue("uid", out fv_obj))		uid = fv_obj.ToString();
		if(data.TryGetValue("name", out fv_obj))	name = fv_obj.ToString();
		if(data.TryGetValue("level", out fv_obj))	level = int.Parse(fv_obj.ToString());
		if(data.TryGetValue("coin", out fv_obj))	coin = int.Parse(fv_obj.ToString());
		if(data.TryGetValue("gran", out fv_obj))	gran = int.Parse(fv_obj.ToString());
		if(data.TryGetValue("exp", out fv_obj))		exp = long.Parse(fv_obj.ToString());
		if(data.TryGetValue("expmax", out fv_obj))	expmax = long.Parse(fv_obj.ToString());
		if(data.TryGetValue("qpt", out fv_obj))		qpt = int.Parse(fv_obj.ToString());
		if(data.TryGetValue("qptmax", out fv_obj))	qptmax = int.Parse(fv_obj.ToString());
		if(data.TryGetValue("rectime", out fv_obj))	rectime = long.Parse(fv_obj.ToString());
		if(data.TryGetValue("title1", out fv_obj))	title1 = int.Parse(fv_obj.ToString());
		if(data.TryGetValue("title2", out fv_obj))	title2 = int.Parse(fv_obj.ToString());
		if(data.TryGetValue("naviid", out fv_obj))	naviid = int.Parse(fv_obj.ToString());
	}
}
