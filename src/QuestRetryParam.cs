/*
 * Component that carries a quest retry payload on a game object.
 */
using UnityEngine;

public class QuestRetryParam : MonoBehaviour
{
	public QuestData.PlayRetry retry;
}
