// Stand-in for Unity's UI (UnityEngine.UI): text, images and buttons with only what the game calls; nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine.UI;

public class Text : Behaviour
{
    public string text = "";
}

public class Image : Behaviour
{
    public Color color = Color.white;
}

public struct ColorBlock
{
    public Color disabledColor;
}

public class Button : Behaviour
{
    public bool interactable = true;
    public ColorBlock colors = new ColorBlock { disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f) };
    public UnityEvent onClick = new UnityEvent();
}
