/*
 * Asset that holds hint and password pairs, from which the security game draws one at random for
 * each level.
 */
using System;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    [CreateAssetMenu(fileName = "DisableSecuritySystemData", menuName = "Minigames/DisableSecuritySystemData", order = 1)]
    public class DisableSecuritySystemData : ScriptableObject
    {
        [field: SerializeField] public HintPassword[] PasswordHints { get; private set; }

        public HintPassword GetRandomHintPassword()
        { 
            return PasswordHints.Random();
        }

        [Serializable]
        public struct HintPassword
        {
            public string HintText;
            /// <summary>
            /// Compared after spaces are removed, so spaces can be used to group digits.
            /// </summary>
            public string PasswordValue;
        }

    }
}
