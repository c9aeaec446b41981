// Stand-in for Unity's events (UnityEngine.Events): the listeners that a scene wires to a button.
namespace UnityEngine.Events;

public delegate void UnityAction();

public class UnityEvent
{
    private UnityAction listeners;

    public void AddListener(UnityAction call) => listeners += call;
    public void Invoke() => listeners?.Invoke();
}
