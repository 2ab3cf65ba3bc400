/*
 * Keeps this RectTransform's height equal to the target's height, rechecked every frame; current
 * anchors are kept and width is left alone.
 */
using UnityEngine;

namespace ElteVan.Mimicry.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class AdjustRectHeight : MonoBehaviour
	{
		[SerializeField] private RectTransform target;
		
		private RectTransform rectTransform;
		
		private void Awake() {
			rectTransform = GetComponent<RectTransform>();
		}
		
		private void Update() {
			rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, target.rect.height);
		}
	}
}
