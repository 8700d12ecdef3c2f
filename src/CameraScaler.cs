#if UNITY_5
using UnityEngine.SceneManagement;
#endif
using UnityEngine;

public class CameraScaler : MonoBehaviour {

	public bool contentWidthFit = false;
	public float viewportX = 0.0f;
	public float viewportY = 0.0f;
	public bool fitSize = false;
	public bool update = false;

	public float contentWidth = 640.0f;
	public float contentHeight = 1136.0f;
	public bool contentHeightFit = true;
	public float viewportWidth = 640.0f;
	public float viewportHeight = 1136.0f;
	
	private Camera _camera = null;
	private Camera camera { get{ return _camera ?? (_camera = GetComponent<Camera>()); } }
	
	void Awake()
	{
		AdjustCamera();
	}

	void Update()
	{
		if (update)
		{
			AdjustCamera();
		}
	}

	private void AdjustCamera()
	{
		if (!enabled)
		{
			return;
		}

		float fitScale;
		if ((float)Screen.width / Screen.height > contentWidth / contentHeight)
		{
			if (contentHeightFit) {
				fitScale = contentHeight / Screen.height;
			}
			else {
				fitScale = contentWidth / Screen.width;
			}
		}
		else
		{
			if (contentWidthFit) {
				fitScale = contentWidth / Screen.width;
			}
			else {
				fitScale = contentHeight / Screen.height;
			}
		}
		
		float vpw = viewportWidth / (Screen.width * fitScale);
		float vph = viewportHeight / (Screen.height * fitScale);
		float vpx = (1.0f - vpw) * 0.5f + viewportX / (Screen.width * fitScale);
		float vpy = (1.0f - vph) * 0.5f + viewportY / (Screen.height * fitScale);
		
		camera.rect = new Rect(vpx, vpy, vpw, vph);
		
		if (fitSize) {
			//position
			camera.transform.localPosition = new Vector3(this.viewportX, this.viewportY, 0.0f);
			//size
			camera.orthographicSize = vph;
		}
	}	
}
