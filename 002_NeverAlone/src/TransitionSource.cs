/// <summary>
/// The input that drives a MultistepKeyframeCurve: the zone's time of day, real time, the weather
/// system's value or the size of the wind.
/// </summary>
public enum TransitionSource
{
	EnvironmentTime,
	RealTime,
	WeatherSystem,
	WindStrength,
}
