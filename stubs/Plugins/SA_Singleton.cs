// Stand-in for the Android native plug-in's singleton base (not available here).
public abstract class SA_Singleton<T> where T : new() {

	private static T _instance;

	public static T instance {
		get {
			if (_instance == null) {
				_instance = new T();
			}
			return _instance;
		}
	}
}
