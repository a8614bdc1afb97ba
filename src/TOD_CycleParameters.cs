/// <summary>
/// Holds time, date, location and moon phase for the day-night cycle. CheckRange wraps time and
/// date and clamps the rest, so call it after edits.
/// </summary>
[System.Serializable]
public class TOD_CycleParameters
{
    public float MoonPhase;
    public float Latitude;
    public float Longitude;
    public float UTC;
    public float TimeOfDay = 12.0f;
    public float JulianDate = 60.0f;

    public TOD_CycleParameters() { }

    public void CheckRange()
    {
        TimeOfDay = UnityEngine.Mathf.Repeat(TimeOfDay, 24.0f);
        // Shifting to zero-based before wrapping keeps dates in 1..365. For example, 366 becomes 1
        // and 0 becomes 365.
        JulianDate = UnityEngine.Mathf.Repeat(JulianDate - 1.0f, 365.0f) + 1.0f;
        Longitude = UnityEngine.Mathf.Clamp(Longitude, -180.0f, 180.0f);
        Latitude = UnityEngine.Mathf.Clamp(Latitude, -90.0f, 90.0f);
        MoonPhase = UnityEngine.Mathf.Clamp(MoonPhase, -1.0f, 1.0f);
    }
}
