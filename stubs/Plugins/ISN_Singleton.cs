// Stand-in for the iOS native plug-in's singleton base (not available here).
public abstract class ISN_Singleton<T> where T : new() {

	private static T _instance;

	public static T Instance {
		get {
			if (_instance == null) {
				_instance = new T();
			}
			return _instance;
		}
	}
}
