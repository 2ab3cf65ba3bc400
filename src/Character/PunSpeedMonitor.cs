/*
 * Tracks whether the locally owned character is moving faster than a run threshold, and replicates
 * that flag over Photon. The owner computes IsRun in Update each frame. OnPhotonSerializeView
 * writes a change byte, followed by the new value only when the flag has flipped since the last
 * send. Remote copies read the value back into IsRun.
 */
using ElteVan.Mimicry.Character;
using Opsive.Shared.Game;
using Opsive.UltimateCharacterController.Character;
using Photon.Pun;
using UnityEngine;

namespace ElteVan.Mimicry.Character
{
	[RequireComponent(typeof(UltimateCharacterLocomotion))]
	public class PunSpeedMonitor : MonoBehaviour, IPunObservable
	{
		private UltimateCharacterLocomotion locomotion;
		private PhotonView photonView;
		
		private float runSpeed = 3.5f;
		
		/// <summary>
		/// Holds the last value sent; writes compare against it, so a frame with no change costs a
		/// single zero byte.
		/// </summary>
		private bool networkIsRun;
		
		public bool IsRun { get; private set; }

		private void Awake()
		{
			locomotion = gameObject.GetCachedComponent<UltimateCharacterLocomotion>();
			photonView = gameObject.GetCachedComponent<PhotonView>();
		}

		private void Update()
		{
			if (!photonView.IsMine)
				return;

			IsRun = locomotion.Velocity.magnitude > runSpeed;
		}

		public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
		{
			try
			{
				if (stream.IsWriting)
				{
					byte sending = 0;
					
					if (IsRun)
					{
						if (networkIsRun == false)
						{
							networkIsRun = true;
							sending = 1;
						}
					}
					else
					{
						if (networkIsRun)
						{
							networkIsRun = false;
							sending = 1;
						}
					}
					
					stream.SendNext(sending);

					if (sending != 0)
						stream.SendNext(networkIsRun);
				}
				else
				{
					var received = (byte)stream.ReceiveNext();

					if (received != 0)
						IsRun = (bool)stream.ReceiveNext();
				}
			}
			catch
			{
				//ignored
			}
		}
	}
}
