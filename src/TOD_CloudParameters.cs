/// <summary>
/// Holds cloud look and shadow settings. CheckRange raises both scales to at least 1, keeps
/// density, sharpness and brightness non-negative, and clamps shadow strength to 0..1.
/// </summary>
[System.Serializable]
public class TOD_CloudParameters
{
    public float Density = 2.0f;
    public float Sharpness = 3.0f;
    public float Brightness = 1.0f;
    public float Scale1 = 3.0f;
    public float Scale2 = 7.0f;
    public bool ShadowProjector = true;
    public float ShadowStrength = 0.75f;

    public TOD_CloudParameters() { }

    public void CheckRange()
    {
        // Only a lower bound applies to the scales. For example, 0.5 becomes 1 and 10 stays 10.
        Scale1 = UnityEngine.Mathf.Max(1.0f, Scale1);
        Scale2 = UnityEngine.Mathf.Max(1.0f, Scale2);
        Density = UnityEngine.Mathf.Max(0.0f, Density);
        Sharpness = UnityEngine.Mathf.Max(0.0f, Sharpness);
        Brightness = UnityEngine.Mathf.Max(0.0f, Brightness);
        ShadowStrength = UnityEngine.Mathf.Clamp01(ShadowStrength);
    }
}
