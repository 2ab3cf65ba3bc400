/*
 * Layout map choices: Default, or the alternatives OptionA and OptionB.
 */
namespace ElteVan.Mimicry.UI.Mapping
{
	public enum MapId
	{
		Default,
		OptionA,
		OptionB
	}
}
