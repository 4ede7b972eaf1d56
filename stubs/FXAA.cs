// Stand-in for the FXAA camera effect (anti-aliasing): only its enabled flag matters here.
public class FXAA : UnityEngine.MonoBehaviour { }
