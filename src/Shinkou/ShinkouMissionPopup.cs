using UnityEngine;

namespace Shinkou
{
	/// <summary>
	/// Shows one mission of a companion: its condition, progress and reward. Closes with the
	/// companion's info.
	/// </summary>
	public class ShinkouMissionPopup : ShinkouPopup
	{
		[SerializeField]
		private UILabel nameLabel;
		[SerializeField]
		private UILabel conditionLabel;
		[SerializeField]
		private UILabel progressLabel;
		[SerializeField]
		private UILabel bonusLabel;

		private MikoInfo info;

		[System.ObsoleteAttribute("cannot use this function.", true)]
		public override void Show(Callback callback)
		{
		}

		/// <summary>
		/// no is the mission's number in the companion's mission list.
		/// </summary>
		public virtual void Show(MikoInfo info, int no, Callback callback)
		{
			this.info = info;
			nameLabel.text = info.name;
			foreach (var mission in info.mission_list)
			{
				if (mission.no == no)
				{
					conditionLabel.text = mission.condition;
					progressLabel.text = mission.progress;
					bonusLabel.text = mission.bonus;
					break;
				}
			}
			base.Show(callback);
		}

		public void OnPressClose()
		{
			Close(info);
		}
	}
}
