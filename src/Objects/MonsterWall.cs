/*
 * Keeps this wall active only for a local monster player. It rechecks whenever any player's
 * monster property changes, and Reset reactivates it.
 */
using ElteVan.Mimicry.Photon;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
    
namespace ElteVan.Mimicry.Objects {
  public class MonsterWall : MonoBehaviourPunCallbacks, IResettable {
    public override void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps) {
      if (changedProps.IsMonster()) {
        gameObject.SetActive(PhotonNetwork.LocalPlayer.IsMonster());
      }
    }
        
    public void Reset()
    {
      gameObject.SetActive(true);
    }
  }
}
