// Stand-in for the time-of-day sky package's TOD_Sky component: the scripts only find it and
// place its object; it draws nothing.
public class TOD_Sky : UnityEngine.MonoBehaviour { }
