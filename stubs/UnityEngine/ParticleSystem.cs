// Stand-in for UnityEngine.ParticleSystem (Unity engine): no particles; alive from Play (or a
// Simulate) until Stop.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool alive;

		public void Play() { Play(true); }
		public void Play(bool withChildren) { alive = true; }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { alive = false; }
		public bool IsAlive() { return alive; }
		public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true) { alive = true; }
	}
}
