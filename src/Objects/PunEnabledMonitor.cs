/*
 * Syncs the enabled state of the listed components over Photon. The writer sends an array of
 * enabled flags only when some component differs from the last sent state, and receivers apply
 * that array to their components in order. networkStates holds the last sent or received flags and
 * is seeded in Start.
 */
using System.Linq;
using ElteVan.Mimicry.Utility.Extensions;
using Photon.Pun;
using UnityEngine;

namespace ElteVan.Mimicry.Objects
{
  [RequireComponent(typeof(PhotonView))]
  public class PunEnabledMonitor : MonoBehaviour, IPunObservable
  {
    public Component[] components; // Set in Editor
    
    private bool[] networkStates;
    
    private void Start()
    {
      networkStates = components
          .Select(behaviour => behaviour.IsEnabled())
          .ToArray();
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
      if (stream.IsWriting) {
        // Zip stops at the shorter sequence, so the components array must have the same order and
        // length on every client.
        bool behaviorStates = components.Zip(networkStates,
            (behaviour, networkState) => behaviour.IsEnabled() == networkState)
          .All(valid => valid);
        if (!behaviorStates) {
          string changesDescription = components.Select(ToEnabledString).ToString(", ");
          Debug.Log($"Send {name} states: {changesDescription}");
          bool[] sendingBehaviorStates = components.Select(behaviour => behaviour.IsEnabled()).ToArray();
          stream.SendNext(sendingBehaviorStates);
          // Storing the sent array keeps an unchanged state from being resent on the next
          // serialize call.
          networkStates = sendingBehaviorStates;
        }
      }
      else {  
        bool[] behaviorStates = (bool[]) stream.ReceiveNext();
        components.Zip(behaviorStates,
            (component, networkState) => (component, networkState))
          .ForEach(item => { item.component.SetEnabled(item.networkState); });
        // Stored so that, if this client later writes, it sends only on a change from the received
        // state.
        networkStates = behaviorStates;
        string changesDescription = components.Select(ToEnabledString).ToString(", ");
        Debug.Log($"Received {name} states: {changesDescription}");
      }
    }

    private static string ToEnabledString(Component behaviour)
    {
      return $"{behaviour.GetType().Name}={behaviour.IsEnabled()}";
    }
  }
}
