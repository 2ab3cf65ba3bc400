// Stand-in for Opsive's AudioManager component (plain stand-in: the object that clip sets play on).
using UnityEngine;

namespace Opsive.UltimateCharacterController.Audio
{
    public class AudioManager : MonoBehaviour
    {
    }
}
