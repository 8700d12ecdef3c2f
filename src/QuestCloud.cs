/*
 * Moves a cloud sprite by a fixed offset every frame inside a box centred on the origin. On
 * leaving the box, a cyclic cloud wraps to the opposite edge at a random height; any other cloud
 * fires onHide once and stops.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestCloud : MonoBehaviour
{
	public UISprite sprite;

	Vector2 move;
	Vector2 area;
	bool cyclic;

	public List<EventDelegate> onHide = new List<EventDelegate>();

	bool active = true;

	public void Init(Vector2 pos, Vector2 move, Vector2 area, bool cyclic)
	{
		this.move = move;
		this.area = AreaFilter( area );
		this.cyclic = cyclic;

		transform.localPosition = new Vector3( pos.x, pos.y, 0 );
		this.gameObject.SetActive( true );
	}

	public void SetSprite(UIAtlas atlas, string spriteName)
	{
		sprite.atlas = atlas;
		sprite.spriteName = spriteName;
		
		Vector3 temp = sprite.gameObject.transform.localPosition;
		UISpriteData data = sprite.GetAtlasSprite();
		if ( data != null ) {
			UIRect rect = sprite.GetComponent<UIRect>();
			rect.SetRect(0, 0, data.width, data.height);
		}
		sprite.gameObject.transform.localPosition = temp;
	}

	void Start()
	{
		// A zero move falls back to one unit right per frame, and a zero area falls back to a 700
		// by 750 box.
		if ( move == Vector2.zero ) {
			move.x = 1.0f;
		}

		if ( area == Vector2.zero ) {
			area = AreaFilter( new Vector2( 700, 750 ) );
		}
	}

	void Update()
	{
		if (active) {
			Vector3 pos = this.gameObject.transform.localPosition;

			pos.x += move.x;
			pos.y += move.y;

			this.gameObject.transform.localPosition = pos;


			if (area.x < Mathf.Abs(pos.x) || area.y < Mathf.Abs(pos.y)) {
				if (cyclic) {
					float h = area.y / 2;

					// Re-enters on the side opposite its travel, so a left-moving cloud restarts
					// at +area.x.
					pos.x = (move.x < 0)? area.x : area.x * -1;
					pos.y = Random.Range( h*-1, h);

					this.gameObject.transform.localPosition = pos;
				} else {
					EventDelegate.Execute(this.onHide);
					active = false;
				}
			}
		}
	}

	public Vector2 AreaFilter( Vector2 area )
	{
		// Halves the area and pads it by half the sprite size. For example, 700 by 750 with a 100
		// by 50 sprite gives bounds of 400 by 400.
		area.x = area.x / 2 + sprite.width / 2;
		area.y = area.y / 2 + sprite.height / 2;

		return area;
	}
}
