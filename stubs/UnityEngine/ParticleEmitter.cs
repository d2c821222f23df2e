// Stand-in for Unity 3's ParticleEmitter: emission settings and a count of living particles; nothing is drawn or moved.
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public float minEmission = 50f;
		public float maxEmission = 50f;
		public float minEnergy = 3f;
		public float maxEnergy = 3f;
		public float minSize = 0.1f;
		public float maxSize = 0.1f;
		public Vector3 localVelocity;
		public Vector3 worldVelocity;
		List<float> lives = new List<float>(); // seconds each living particle has left
		float owed; // part of a particle the emission rate has built up

		public int particleCount
		{
			get { return lives.Count; }
		}

		// A random number of particles between min and max emission, as Unity.
		public void Emit()
		{
			Emit(Mathf.RoundToInt(Random.Range(minEmission, maxEmission)));
		}

		public void Emit(int count)
		{
			for (int i = 0; i < count; i++)
				lives.Add(Random.Range(minEnergy, maxEnergy));
		}

		public void ClearParticles()
		{
			lives.Clear();
			owed = 0f;
		}

		public void Simulate(float seconds)
		{
			for (; seconds > 0f; seconds -= 0.02f)
				Step(Mathf.Min(seconds, 0.02f));
		}

		void Step(float dt)
		{
			for (int i = lives.Count - 1; i >= 0; i--)
			{
				lives[i] -= dt;
				if (lives[i] <= 0f)
					lives.RemoveAt(i);
			}
			if (!emit)
			{
				owed = 0f;
				return;
			}
			owed += Random.Range(minEmission, maxEmission) * dt;
			int n = (int)owed;
			owed -= n;
			Emit(n);
		}

		internal static void StepAll(float dt)
		{
			foreach (ParticleEmitter e in Host.Live<ParticleEmitter>())
				e.Step(dt);
		}
	}
}
