/*
 * Shows an accessory's plate image and lets the player tilt it by dragging. AddAssets queues the
 * bundle, and OnLoadAssets, called with the same id, pulls its Plate.png. The drag handlers set
 * the tilt and inDrag, and Update eases the tilt back once the drag ends.
 */
using UnityEngine;

public class AccePlate : MonoBehaviour {

	[SerializeField] UISprite frame;
	[SerializeField] UITexture plate;

	[SerializeField] TweenRotation tweenRot;

	public void AddAssets(AssetBundleLoader loader, int mid){
		loader.Add("accs_illust/" + mid.ToString());
	}

	public void OnLoadAssets(AssetBundleLoader loader, int mid, int rarity){
		this.plate.mainTexture = loader.LoadObject("accs_illust/" + mid.ToString(), "Plate.png") as Texture2D;
	}

	Vector2 deltaStart;
	Vector2 deltaPosition;
	bool inDrag = false;

	void OnDragStart(){
		Vector2 tmpPos = UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastTouchPosition);
		this.deltaStart = transform.InverseTransformPoint(tmpPos);
		inDrag = true;
	}

	void OnDrag(Vector2 delta){
		Vector2 tmpPos = UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastTouchPosition);
		tmpPos = transform.InverseTransformPoint(tmpPos);

		this.deltaPosition.x = tmpPos.x - this.deltaStart.x;
		this.deltaPosition.y = tmpPos.y - this.deltaStart.y;

		// Tilt is the average of the x and y offsets from the drag start, scaled by 0.01. For
		// example, offsets of 40 and 20 give 30, which becomes 0.3 about the x axis.
		float tmpAngle = (this.deltaPosition.x + this.deltaPosition.y)/2;

		this.plate.gameObject.transform.localRotation = Quaternion.EulerAngles(tmpAngle * 0.01f, 0 , 0);
	}

	void OnDragEnd(){
		inDrag = false;
	}


	void Update(){
		if(!inDrag){
			// Each frame, steps the rotation's x component 0.05 toward zero, clamped so it never
			// crosses zero.
			if(this.plate.gameObject.transform.localEulerAngles.x != 0){
				var tmpRot = this.plate.gameObject.transform.localRotation;

				if(tmpRot.x < 0){
					tmpRot.x += 0.05f;
					if(0 < tmpRot.x){
						tmpRot.x = 0;
					}
				}else{
					tmpRot.x -= 0.05f;
					if(tmpRot.x < 0){
						tmpRot.x = 0;
					}
				}
				this.plate.gameObject.transform.localRotation = tmpRot;
			}
		}
	}

}
