/// <summary>
/// Build targets; getCurrentPlatform gives AndroidGoogle on Android, else iOS.
/// </summary>
public enum Platform
{
	iOS,
	iOS_US,
	AndroidGoogle,
}
