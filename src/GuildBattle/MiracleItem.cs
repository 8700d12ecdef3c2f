/*
 * Shows one effect's name, description and point cost for each key, and marks the effect unusable
 * when the owned points in mps don't cover every cost. Set mps before data, because the data
 * setter reads it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GuildBattle
{
	public class MiracleItem : MonoBehaviour
	{
		public delegate void OnPress(MiracleItem item);
		public OnPress onPress;
		
		[SerializeField]
		UILabel nameLabel;
		
		[SerializeField]
		UILabel descLabel;
		
		[SerializeField]
		UILabel disableLabel;
		
		[SerializeField]
		List<UILabel> mpLabel;
		
		[SerializeField]
		GameObject maskPanel;
		
		[SerializeField]
		bool enableMask;
		
		Dictionary<int, UILabel> labelDic;
						
		[HideInInspector]
		public IDictionary<int, long> mps;
		
		private EffectInfo _data;
		public EffectInfo data {
			get {
				return _data;
			}
			// Cost labels whose key is absent from the effect show "0". The effect is disabled
			// when any cost key is missing from mps or owned below its cost: a cost of {1:30}
			// against owned {1:20} disables it. With enableMask set, the mask panel is shown only
			// while the effect is usable.
			set {
				_data = value;
				if (_data != null) {
					nameLabel.text = _data.name;
					descLabel.text = _data.desc;
					
					// mp
					InitLabel();
					long mp;
					foreach (var item in labelDic) {
						if (_data.mps.TryGetValue(item.Key, out mp)) {
							item.Value.text = mp.ToString();
						} else {
							item.Value.text = "0";
						}
					}
					
					bool isDisable = false;
					foreach (var item in _data.mps) {
						if (!mps.TryGetValue(item.Key, out mp) || mp < item.Value) {
							isDisable = true;
							break;
						}
					}
					
					disableLabel.gameObject.SetActive(isDisable);
					
					if (enableMask) {
						maskPanel.gameObject.SetActive(!isDisable);
					}
				}
			}
		}
		
		public void OnPressButton()
		{
			if (onPress != null) {
				onPress(this);
			}
		}
		
		/// <summary>
		/// Builds the key-to-label map once, using each label object's name parsed as an integer
		/// for the key. A non-numeric name makes int.Parse throw.
		/// </summary>
		void InitLabel()
		{
			if (labelDic == null) {
				labelDic = new Dictionary<int, UILabel>();
				foreach (var item in mpLabel) {
					labelDic[int.Parse(item.name)] = item;
				}
			}
		}	
		
		/// <summary>
		/// Mirrors the disable label's active state, so it is only meaningful after data has been
		/// assigned.
		/// </summary>
		public bool disable {
			get {
				return disableLabel.gameObject.activeSelf;
			}
		}
		
		void OnDisable()
		{
			this.transform.localScale = Vector3.one;
		}
	}
}
