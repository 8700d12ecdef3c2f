/*
 * Holds two public references to objects carrying a character's texture.
 */
using UnityEngine;

public class CharacterEffect : MonoBehaviour {
	//キャラクターのテクスチャが入っているオブジェクト
	public GameObject _characterSpriteObject;
	//キャラクターのテクスチャが入っているオブジェクトNGUI
	public GameObject _characterTextureObject;
}
