/// <summary>
/// Callback receiving an ObstacleHitEventArgs; returns nothing.
/// </summary>
public delegate void ObstacleHitEventHandler(ObstacleHitEventArgs args);
