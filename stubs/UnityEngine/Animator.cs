// Stand-in for Unity's Animator (engine not available here): it stores the parameters, layer weights and the state
// each layer was put in with Play, and reads them back. Only the placeholder controller runs, each frame (or fixed
// step, by updateMode): each layer's state as PlaceholderAnimatorController says, and root motion, forward by Speed
// (km/h) × speed and turning by -Direction (degrees a second); an object under another Animator (a mounted rider)
// moves with it instead.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animator : Behaviour
	{
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, int> m_Ints = new Dictionary<string, int>();
		Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		List<float> m_Weights = new List<float> { 1f };
		List<AnimatorStateInfo> m_States = new List<AnimatorStateInfo> { new AnimatorStateInfo() };
		// A copy made by Instantiate shares these collections until its first write.
		int m_Owner;

		public float speed { get; set; } = 1f;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public AnimatorCullingMode cullingMode { get; set; }
		public AnimatorUpdateMode updateMode { get; set; }
		public int layerCount { get { return m_Weights.Count; } }

		public static int StringToHash(string name)
		{
			// 32-bit FNV-1a of the UTF-16 code units.
			uint hash = 2166136261;
			foreach (char c in name)
			{
				hash = (hash ^ c) * 16777619;
			}
			return (int)hash;
		}

		void Own(int layers)
		{
			if (m_Owner != GetInstanceID())
			{
				m_Floats = new Dictionary<string, float>(m_Floats);
				m_Ints = new Dictionary<string, int>(m_Ints);
				m_Bools = new Dictionary<string, bool>(m_Bools);
				m_Weights = new List<float>(m_Weights);
				m_States = new List<AnimatorStateInfo>(m_States);
				m_Owner = GetInstanceID();
			}
			while (m_Weights.Count < layers)
			{
				m_Weights.Add(0f);
				m_States.Add(new AnimatorStateInfo());
			}
		}

		public void SetFloat(string name, float value)
		{
			Own(0);
			m_Floats[name] = value;
		}

		public float GetFloat(string name)
		{
			float value;
			m_Floats.TryGetValue(name, out value);
			return value;
		}

		public void SetInteger(string name, int value)
		{
			Own(0);
			m_Ints[name] = value;
		}

		public void SetBool(string name, bool value)
		{
			Own(0);
			m_Bools[name] = value;
		}

		public bool GetBool(string name)
		{
			bool value;
			m_Bools.TryGetValue(name, out value);
			return value;
		}

		public void SetLayerWeight(int layerIndex, float weight)
		{
			if (layerIndex <= 0)
				return;
			Own(layerIndex + 1);
			m_Weights[layerIndex] = weight;
		}

		public float GetLayerWeight(int layerIndex)
		{
			return layerIndex >= 0 && layerIndex < m_Weights.Count ? m_Weights[layerIndex] : 0f;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return layerIndex >= 0 && layerIndex < m_States.Count ? m_States[layerIndex] : new AnimatorStateInfo();
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo();
		}

		public bool IsInTransition(int layerIndex)
		{
			return false;
		}

		// Plays the placeholder controller of each Animator in the scenes that updates in this mode.
		internal static void PlayAll(AnimatorUpdateMode mode, float deltaTime)
		{
			foreach (GameObject go in PlayerLoop.objects.ToArray())
			{
				Animator animator = go.GetComponent<Animator>();
				if (animator != null && animator.enabled && animator.updateMode == mode && animator.runtimeAnimatorController is PlaceholderAnimatorController)
					animator.Advance(deltaTime);
			}
		}

		void Advance(float deltaTime)
		{
			Own(PlaceholderAnimatorController.layers.Length);
			float time = deltaTime * speed, kmh = GetFloat("Speed");
			int command;
			m_Ints.TryGetValue("Command", out command);
			for (int layer = 0; layer < PlaceholderAnimatorController.layers.Length; layer++)
			{
				int state = m_States[layer].fullPathHash;
				bool action = PlaceholderAnimatorController.IsAction(layer, state);
				float normalizedTime = m_States[layer].normalizedTime + time / (action ? PlaceholderAnimatorController.ActionSeconds : PlaceholderAnimatorController.CycleSeconds);
				if (action && normalizedTime >= 1f)
				{
					action = false;
					state = 0;
				}
				int next = action ? state : PlaceholderAnimatorController.Action(layer, command, GetBool("Tail"));
				if (next == 0)
					next = layer == 0 ? PlaceholderAnimatorController.Gait(kmh) : 0;
				m_States[layer] = new AnimatorStateInfo(next, next == state ? normalizedTime : 0f);
			}
			for (Transform parent = transform.parent; parent != null; parent = parent.parent)
				if (parent.GetComponent<Animator>() != null)
					return;
			transform.rotation = Quaternion.Euler(0f, -GetFloat("Direction") * deltaTime, 0f) * transform.rotation;
			transform.position += transform.forward * (kmh / 3.6f * time);
		}

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			if (layer < 0)
				layer = 0;
			Own(layer + 1);
			m_States[layer] = new AnimatorStateInfo(stateNameHash, float.IsInfinity(normalizedTime) ? 0f : normalizedTime);
		}
	}
}
