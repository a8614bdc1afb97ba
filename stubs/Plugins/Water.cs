// Stand-in for the standard assets' Water component: it only holds whether it is enabled.
public class Water : UnityEngine.MonoBehaviour { }
