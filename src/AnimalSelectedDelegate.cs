/// <summary>
/// Callback type that takes one string, a name, and returns nothing.
/// </summary>
public delegate void AnimalSelectedDelegate(string name);
