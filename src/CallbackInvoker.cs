using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs queued callbacks from its Update, in order, each on a later frame than the one it was
/// queued in and once its delay has passed.
/// </summary>
public class CallbackInvoker : MonoBehaviour
{
    public delegate void EventCallback(object param);

    private class Pending
    {
        public EventCallback Callback;
        public object Param;
        public float DueTime;
        public int QueuedFrame;
        public Behaviour Requester;
    }

    public static CallbackInvoker Instance { get; private set; }

    private readonly List<Pending> _pending = new List<Pending>();

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// A callback whose requester is given and no longer active and enabled is dropped.
    /// </summary>
    public void InvokeCallback(EventCallback callback, object param, float delay = 0f, Behaviour requester = null)
    {
        _pending.Add(new Pending { Callback = callback, Param = param, DueTime = Time.time + delay, QueuedFrame = Time.frameCount, Requester = requester });
    }

    void Update()
    {
        foreach (var pending in _pending.FindAll(p => p.QueuedFrame < Time.frameCount && p.DueTime <= Time.time))
        {
            _pending.Remove(pending);
            if (pending.Requester == null || pending.Requester.isActiveAndEnabled)
                pending.Callback(pending.Param);
        }
    }
}
