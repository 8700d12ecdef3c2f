/*
 * Builds a display title from two title master entries fetched through DataManager: the first
 * supplies name, rank and colour when its type is 1 or 2, and the second may replace them or, at
 * type 4, append its name and add its rank. Setting name or colour rebuilds the tagged string that
 * name returns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MasterData;

public class TitleData
{
	public enum SORT {
		NO,
		NAME,
		RANK,
		COUNT
	}

	public enum SORTDIR {
		ASC,
		DSC
	}

	[Flags]
	public enum TYPE {
		FIX		= 0x01,
		FRONT	= 0x02,
		BACK	= 0x04,
		ALL		= (FIX | FRONT | BACK),
	}

	/** 타이틀 master resource */
	private MasterData.Title t1;
	private MasterData.Title t2;

	/** binding property data */
	private Color _color = Color.white;
	private string _name = string.Empty;
	private string _colordName = "[ffffff][-]";
	public int rank;

	public TitleData(int id1, int id2)
	{
		this.t1 = DataManager.instance.GetTitleMaster(id1);
		this.t2 = DataManager.instance.GetTitleMaster(id2);

		if(t1 != null) {
			if(t1.type == 1 || t1.type == 2) {
				name = t1.name;
				rank = t1.rank;
				color = t1.color;
			}
		}

		if(t2 != null) {
			// Type 1 on the second entry applies only when the first gave no name; otherwise only
			// type 4 has an effect, and other types are ignored.
			if(t2.type == 1 && string.IsNullOrEmpty(_name)) {
				name = t2.name;
				rank = t2.rank;
				color = t2.color;
			}
			else {
				if(t2.type == 4) {
					name = _name + t2.name;
					rank += t2.rank;
				}
			}
		}

		if(rank == 0)	rank = 1;
	}

	public string name {
		get { return _colordName; }
		private set {
			_name = value;
			BuildName(_name, _color);
		}
	}

	private Color color {
		get { return _color; }
		set {
			_color = value;
			BuildName(_name, _color);
		}
	}
	
	private void BuildName(string s, Color32 c)
	{
		if(c != Color.white) {
			// For example, colour (255, 128, 0) with the name "Hero" gives "[ff8000]Hero[-]",
			// while white gives the bare name.
			_colordName = string.Format("[{0}]{1}[-]", string.Format("{0:x2}{1:x2}{2:x2}", c.r, c.g, c.b), s);
		}
		else {
			_colordName = s;
		}
	}

	public MasterData.Title front {
		get { return t1; }
	}

	public MasterData.Title back {
		get { return t2; }
	}	

	// static methods

	public static TitleData GetTitle(int id1, int id2)
	{
		return new TitleData(id1, id2);
	}

	public static Dictionary<long, MasterData.Title> GetTitleMaster()
	{
		return DataManager.instance.GetTitleMaster();
	}
}
