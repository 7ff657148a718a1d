// Stand-in for Unity's Behaviour (engine not available here): a component that can be enabled; a MonoBehaviour
// gets OnEnable/OnDisable when the flag changes, and only enabled ones get the per-frame messages.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
					return;
				isEnabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && mb.awoken && !destroyed)
					PlayerLoop.Send(mb, value ? "OnEnable" : "OnDisable");
			}
		}
	}
}
