/*
 * Drives one guild's marker in the battle view: its name, rank flag, a tweened point counter with
 * up and down arrows, a chain count, an optional miracle effect object and a Spine character. Init
 * must run before SetAnimation. Init loads and creates the Spine asset and resets the remembered
 * animation index to -1, so the first SetAnimation call plays for any index of zero or above. The
 * point setter compares the new value with the counter's current value to choose an arrow, then
 * tweens the counter over dulation seconds.
 */
using UnityEngine;

namespace GuildBattle
{	
	public class GuildIcon : MonoBehaviour
	{
		/// <summary>
		/// Any assignment hides both arrows, even true. While it is false the point setter leaves
		/// the arrows alone, so they stay hidden.
		/// </summary>
		public bool enableArrow {
			get { return _enableArrow; }
			set { 
				upLabel.SetActive(false);
				downLabel.SetActive(false);
				_enableArrow = value;
				
			}
		}
		private bool _enableArrow = true;
		
		public enum TYPE
		{
			PLAYER,
			ENEMY,
		}
		
		[SerializeField]
		public TYPE homeType;
		
		[HideInInspector]
		public long gid;
		
		[HideInInspector]
		public GuildInfo info;
		
		[SerializeField]
		float dulation = 0.4f;
		
		[SerializeField]
		private UILabel nameLabel;
		
		[SerializeField]
		private TweenProgressText pointLable;
		
		[SerializeField]
		private UISprite rankSprite;
		
		[SerializeField]
		private GameObject downLabel;
		
		[SerializeField]
		private GameObject upLabel;
				
		[SerializeField]
		private UILabel chainLabel;

        [SerializeField]
        private GameObject miracleSpine;

        [SerializeField]
        private SpineUtility spine;

		private int _rank;
		
		/// <summary>
		/// Zero hides the flag. Any other value picks a sprite by appending the number, so 3 gives
		/// "guild_battle_flag3".
		/// </summary>
		public int rank {
			get { return _rank; }
			set { 
				_rank = value;
				if (value != 0) {
					rankSprite.gameObject.SetActive(true);
					rankSprite.spriteName = "guild_battle_flag" + value.ToString();
				} else {
					rankSprite.gameObject.SetActive(false);
				}
			} 
		}
		
		public string name {
			get { return nameLabel.text;}
			set { nameLabel.text = value; }
		}
		
		/// <summary>
		/// Sets the counter directly, with no tween and no arrow change, unlike point.
		/// </summary>
		public int value
		{
			set { pointLable.setValue = value; }
		}
		
		public int point {
			get { return (int)pointLable.setValue; }
			// Negative input is clamped to 0 before the comparison. With the counter at 120, a new
			// value of 150 shows the up arrow, and -5 becomes 0 and shows the down arrow.
			set { 
				var newPoint = value;
				var oldPoint = (int)pointLable.setValue;
				if (newPoint < 0) {
					newPoint = 0;
				}
				if (_enableArrow) {
					if (newPoint > oldPoint) {
						upLabel.SetActive(true);
						downLabel.SetActive(false);
					} else if (newPoint < oldPoint) {
						upLabel.SetActive(false);
						downLabel.SetActive(true);
					} else {
						upLabel.SetActive(false);
						downLabel.SetActive(false);
					}
				}
				
				
				pointLable.SetValue(newPoint, dulation); 
			}
		}
		
		public int chain {
			set {
				// A missing chain label is tolerated. A nonzero value shows text such as
				// "5CHAIN!", and zero hides the label.
				if (chainLabel == null) {
					return;
				}
				
				if (value != 0) {
					this.chainLabel.gameObject.SetActive(true);
					this.chainLabel.text = string.Format("{0}CHAIN!", value);
				} else {
					this.chainLabel.gameObject.SetActive(false);
				}
			}
		}

        public string animPrefix
        {
            get
            {
                return prefix;
            }
        }

        public string animName
        {
            get
            {
                return prefix + currentIndex.ToString();
            }
        }

        public int animIndex
        {
            get
            {
                return currentIndex;
            }
        }

        /// <summary>
        /// Reads false and ignores writes when no miracle object is assigned.
        /// </summary>
        public bool miracle
        {
            get
            {
                if (miracleSpine != null)
                {
                    return miracleSpine.activeSelf;
                }
                return false;
            }
            set
            {
                if (miracleSpine != null)
                {
                    miracleSpine.SetActive(value);
                }
            }
        }


		[HideInInspector]
		public SpineUtility.SpineAsset asset;
		
		string prefix = string.Empty;
		int currentIndex = -1;
		
		public void Init(AssetBundleLoader loader, SpineUtility.SpineAsset asset, string prefix, int order = 1)
		{
			this.prefix = prefix;
			this.asset = SpineUtility.Load(asset, loader);
			this.currentIndex = -1;
			this.spine.Create(this.asset);
			this.spine.sortingOrder = order;
		}
		
		public void SetAnimation(int index)
		{
			// Asking for the current index again returns early, so a looping animation is not
			// restarted. Each real change also picks a random playback speed between 0.8 and 1.2.
			if (currentIndex == index) {
				return;
			}
			
			currentIndex = index;
			this.spine.SetAnimation(prefix + index.ToString(), true);
			this.spine.timeScale = UnityEngine.Random.Range(0.8f, 1.2f);
		}
	}
}
