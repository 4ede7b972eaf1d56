// Stand-in for Unity's post-processing stack (UnityEngine.PostProcessing): a camera effect of which only the enabled flag matters here.
namespace UnityEngine.PostProcessing;

public class PostProcessingBehaviour : MonoBehaviour { }
