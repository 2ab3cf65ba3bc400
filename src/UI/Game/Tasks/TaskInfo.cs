/*
 * One line of the task list. Its write-only setters forward a localization term to the Localize
 * component and a color to the text.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Game.Tasks
{
    [RequireComponent(typeof(Localize))]
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class TaskInfo : MonoBehaviour
    {
        [SerializeField]
        private Localize localize;
        [SerializeField]
        private TextMeshProUGUI textMesh;

        public string Term
        {
            set => localize.Term = value;
        }
        public Color Color
        {
            set => textMesh.color = value;
        }
    }
}
