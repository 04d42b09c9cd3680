using UnityEngine;
using System;

public abstract class StateBase<T> where T : struct
{
    protected Action<Parameters> m_stateStartEvent;
    protected Action<Parameters> m_stateEndEvent;

    CentralInterface m_interfaces;
    SceneInterface<T> m_scene;
    T m_identifier;

    public abstract void Startup(Parameters localParameters, Parameters remoteParameters);
    public abstract void Shutdown();
    public abstract void RunGui();
    public abstract void RunUpdate(float deltaTime);
    public abstract void HideUI();

    public StateBase(CentralInterface interfaces, SceneInterface<T> scene, T identifier)
    {
        m_interfaces = interfaces;
        m_scene = scene;
        m_identifier = identifier;

        scene.state.Add(this);
    }

    public void RegisterStateEvent(Action<Parameters> evt, StateEventType eventType)
    {
        switch (eventType)
        {
            case StateEventType.START:
                m_stateStartEvent += evt;
                break;
            case StateEventType.END:
                m_stateEndEvent += evt;
                break;
            default:
                Debug.LogError("Unknown state event type!: " + eventType);
                break;
        }
    }

    public void UnregisterStateEvent(Action<Parameters> evt, StateEventType eventType)
    {
        switch (eventType)
        {
            case StateEventType.START:
                m_stateStartEvent -= evt;
                break;
            case StateEventType.END:
                m_stateEndEvent -= evt;
                break;
            default:
                Debug.LogError("Unknown state event type!: " + eventType);
                break;
        }
    }

    protected CentralInterface interfaces
    {
        get { return m_interfaces; }
    }

    protected SceneInterface<T> scene
    {
        get { return m_scene; }
    }

    public T GetIdentifier()
    {
        return m_identifier;
    }

    // NOTE: This can be overriden to let the main SyncStateMachine know not to wait for a remote command.
    public virtual bool SkipSync()
    {
        return false;
    }

    public bool StateMessage(string message, Parameters parameters)
    {
        return Message(message, parameters);
    }

    protected virtual bool Message(string message, Parameters parameters)
    {
        return false;
    }

    public void StateUpdate(float deltaTime)
    {
        // NOTE: If the projtemt is not supposed to disconnect, this will
        //       basically never be false. With that said, this is just
        //       here as a safeguard to make sure all states obey this check.
        if (!interfaces.connect.wasDisconnected)
        {
            RunUpdate(deltaTime);
        }
    }
}
