// Stand-in for Unity's legacy Animation (engine not available here): a list of named clip states;
// nothing is animated.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> m_States = new List<AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState state in m_States)
				{
					if (state.name == name)
						return state;
				}
				return null;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState state = this[newName];
			if ((object)state == null)
			{
				state = new AnimationState();
				state.name = newName;
				m_States = new List<AnimationState>(m_States) { state };
			}
			state.clip = clip;
		}

		public IEnumerator GetEnumerator()
		{
			return m_States.GetEnumerator();
		}
	}
}
