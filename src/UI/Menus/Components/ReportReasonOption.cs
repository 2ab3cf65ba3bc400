/*
 * Pairs a report reason with the Toggle that selects it.
 */
using UnityEngine.UI;
using TMPro;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Menus.Components
{
	public class ReportReasonOption : MonoBehaviour
	{
		public ReportReason reason;
		public Toggle toggle;
	}
}
