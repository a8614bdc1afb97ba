/// <summary>
/// Holds sun and moon lighting factors. CheckRange clamps all three to 0..1.
/// </summary>
[System.Serializable]
public class TOD_LightParameters
{
    public float Falloff = 0.75f;
    public float SkyColoring = 0.5f;
    public float CloudColoring = 0.75f;

    public TOD_LightParameters() { }

    public void CheckRange()
    {
        Falloff = UnityEngine.Mathf.Clamp01(Falloff);
        SkyColoring = UnityEngine.Mathf.Clamp01(SkyColoring);
        CloudColoring = UnityEngine.Mathf.Clamp01(CloudColoring);
    }
}
