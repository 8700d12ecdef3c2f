/*
 * Runs each rendered camera frame through a material built from the CameraFilterPack/AAA_Blood
 * shader, passing it four crack amounts, a reflection strength, a looping time value and a texture
 * loaded from Resources. When no shader is set, the frame is copied through unchanged.
 */
using UnityEngine;
[ExecuteInEditMode]
[AddComponentMenu ("Camera Filter Pack/AAA/Blood")]
public class CameraFilterPack_AAA_Blood : MonoBehaviour {
	public Shader SCShader;
	[Range(0f, 128f)]
	public float Broken_Small = 0f;
	[Range(0f, 128f)]
	public float Broken_Medium =0f;
	[Range(0f, 128f)]
	public float Broken_High =0f;
	[Range(0f, 128f)]
	public float Broken_Big =1f;
	[Range(0f, 0.004f)]
	public float LightReflect = 0.002f;
	private float TimeX = 1.0f;
	Texture2D Texture2;
	private Material SCMaterial;
	/// <summary>
	/// The material is created from SCShader on first use. HideAndDontSave keeps it out of the
	/// hierarchy and out of saves, so OnDisable has to destroy it. After that, Unity's null check
	/// makes this getter build a new one.
	/// </summary>
	Material material
	{
		get
		{
			if(SCMaterial == null)
			{
				SCMaterial = new Material(SCShader);
				SCMaterial.hideFlags = HideFlags.HideAndDontSave;	
			}
			return SCMaterial;
		}
	}
	void Start () 
	{
		Texture2 = Resources.Load("CameraFilterPack_AAA_Blood1") as Texture2D;
		SCShader = Shader.Find("CameraFilterPack/AAA_Blood");
			
		// When image effects are unsupported, the component turns itself off and OnRenderImage is
		// no longer called.
		if(!SystemInfo.supportsImageEffects)
		{
			enabled = false;
			return;
		}
	}

	void OnRenderImage (RenderTexture sourceTexture, RenderTexture destTexture)
	{
		
		if(SCShader != null)
		{
			TimeX+=Time.deltaTime;
			// TimeX grows by frame time and wraps once it passes 100. For example, 99.99 + 0.02 =
			// 100.01 becomes 0.
			if (TimeX>100)  TimeX=0;
			material.SetFloat("_TimeX", TimeX);
			material.SetFloat("_Value", LightReflect);
			material.SetFloat("_Value2", Broken_Small);
			material.SetFloat("_Value3", Broken_Medium);
			material.SetFloat("_Value4", Broken_High);
			material.SetFloat("_Value5", Broken_Big);
			material.SetTexture("_MainTex2", Texture2);
			Graphics.Blit(sourceTexture, destTexture, material);
		}
		else
		{
			// With no shader, the camera image is still produced by a plain copy.
			Graphics.Blit(sourceTexture, destTexture);
		}
	}

	// Update is called once per frame
	void Update () {
	}

	void OnDisable ()
	{
		if(SCMaterial)
		{
			DestroyImmediate(SCMaterial);	
		}
	}
}
