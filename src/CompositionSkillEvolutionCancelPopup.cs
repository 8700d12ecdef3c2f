using UnityEngine;

/// <summary>
/// Skill evolution cancel popup. Composition holds it as a scene reference; nothing opens it.
/// </summary>
public class CompositionSkillEvolutionCancelPopup : MonoBehaviour
{
}
