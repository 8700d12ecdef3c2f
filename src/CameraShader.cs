/*
 * Applies a full-screen image effect by blitting the camera output through a material made from
 * the assigned shader. Inspector fields are pushed to the material on Awake, and again whenever
 * they are edited during play. The value is clamped to 0–1 and written to the material every
 * frame, and immediately when set, if the shader has a value property.
 */
using System;
using UnityEngine;

public class CameraShader : MonoBehaviour
{
	public Shader _shader;
	[Range(0,1)] public float _value;

	private Material _material;

	[Range (0, 2)]
	public int _fadeColor = 2;

	void Awake()
	{
		Init();
	}

	Material material
	{
		// The material is built on first use from _shader, so _shader must be assigned before any
		// property or the blit touches it.
		get { return _material ?? (_material = new Material(_shader)); }
	}

	public Shader shader {
		set { material.shader = _shader = value; }
		get { return material.shader; }
	}

	public int fadeToBgColor {
		set { 
			material.SetInt ("fadeToBackgroundColour", value);
		}
		get { 
			return material.GetInt ("fadeToBackgroundColour");
		}
	}

	public Color bgColor {
		set {
			material.SetColor ("backgroundColour", value);
		} 
		get { 
			return material.GetColor ("backgroundColour");
		}
	}

	void Init()
	{
		shader = _shader;
		fadeToBgColor = _fadeColor;
	}

	void OnValidate()
	{
		if (Application.isPlaying)
		{
			Init();
		}
	}

	public float value
	{
		set { _value = Mathf.Clamp(value, 0.0f, 1.0f); Update(); }
		get { return _value; }
	}

	void Update()
	{
		if (material.HasProperty("value"))
		{
			material.SetFloat("value", _value);
		}
	}

	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		source.wrapMode = TextureWrapMode.Repeat;
		Graphics.Blit(source, destination, material);
	}
}
