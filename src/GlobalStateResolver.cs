using System.Linq;
using UnityEngine;

/// <summary>
/// On a requester's call, resolves in place every block that no move has changed, so a block left
/// on a launcher, a teleport or the exit by a split takes its effect.
/// </summary>
public class GlobalStateResolver : MonoBehaviour
{
    private void Requester_OnSendRequest(IResetUnchangedStatesRequester sender)
    {
        foreach (var block in FindObjectsOfType<Block>().Where(b => !b.Changed))
        {
            block.Components.StateResolver.Resolve();
        }
    }

    /// <summary>
    /// Runs at every level load; requesters that outlive a level are subscribed only once.
    /// </summary>
    public void Setup()
    {
        foreach (var requester in FindObjectsOfType<MonoBehaviour>().OfType<IResetUnchangedStatesRequester>())
        {
            requester.OnSendRequest -= Requester_OnSendRequest;
            requester.OnSendRequest += Requester_OnSendRequest;
        }
    }
}
