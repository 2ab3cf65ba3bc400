/*
 * Moves this collider's object and its PhotonView's object onto the remote-character layer when
 * another client owns the character.
 */
using Opsive.UltimateCharacterController.Game;
using Photon.Pun;
using UnityEngine;

namespace ElteVan.Mimicry.Character
{
	[RequireComponent(typeof(CapsuleCollider))]
	public class RemoteCharacter : MonoBehaviour
	{
		private void Start()
		{
			var view = GetComponentInParent<PhotonView>();
			
			if (!view.IsMine)
			{
				gameObject.layer = LayerManager.RemoteCharacter;
				view.gameObject.layer = LayerManager.RemoteCharacter;
			}
		}
	}
}
