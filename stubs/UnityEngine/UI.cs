// Stand-in for the Unity engine's UI (UnityEngine.UI): widgets that hold their state, written for this project; nothing is drawn.
namespace UnityEngine.UI;

public class Graphic : MonoBehaviour
{
    public Color color = Color.white;
}

public class Text : Graphic
{
    public string text = "";
}

public class Image : Graphic { }

public class RawImage : Graphic
{
    public Rect uvRect = new Rect(0, 0, 1, 1);
}

public class Button : MonoBehaviour
{
    public class ButtonClickedEvent : Events.UnityEvent { }

    public bool interactable = true;
    public ButtonClickedEvent onClick = new ButtonClickedEvent();
}
