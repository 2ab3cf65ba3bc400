/*
 * Actions on an interactable task object: Use, Complete, Cancel or Reset.
 */
namespace ElteVan.Mimicry.Objects.Interactive.Tasks
{
	public enum InteractableAction
	{
		Use,
		Complete,
		Cancel,
		Reset
	}
}
