// Stand-in for the Unity engine's events (UnityEngine.Events), written for this project.
using System.Collections.Generic;

namespace UnityEngine.Events;

public delegate void UnityAction();

public class UnityEvent
{
    readonly List<UnityAction> calls = new();
    public void AddListener(UnityAction call) => calls.Add(call);
    public void Invoke() { foreach (var call in calls.ToArray()) call(); }
}
