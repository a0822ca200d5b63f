/*
 * Base for the state machines: it holds an index and three events, raised through protected
 * methods that skip the call when nothing subscribes. The virtual Init, NextState, Enable, Start
 * and Update do nothing here.
 */
using System;
using UnityEngine;

public class StateMachine : MonoBehaviour, IResetUnchangedStatesRequester {

    public event Action<IResetUnchangedStatesRequester> OnSendRequest;

    protected void DoSendRequest() {

        if (OnSendRequest != null) {

            OnSendRequest(this);
        }
    }

    public event Action<StateMachine> OnInitialized;

    protected void DoInitialized() {

        if (OnInitialized != null) {

            OnInitialized(this);
        }
    }

    public event Action<StateMachine, bool> OnNextState;

    /// <summary>
    /// The bool tells listeners whether the step changed any block state.
    /// </summary>
    protected void DoNextState(bool stateWasChanged) {

        if (OnNextState != null) {

            OnNextState(this, stateWasChanged);
        }
    }

    [SerializeField]
    private int index;

    public virtual int Index {

        get {

            return index;
        }
        set {

            index = value;
        }
    }

    public virtual void Enable(bool enabled) {

    }

    public virtual void Init() {

    }

    public virtual void NextState() {

    }

    protected virtual void Start() {

    }

    protected virtual void Update() {

    }
}
