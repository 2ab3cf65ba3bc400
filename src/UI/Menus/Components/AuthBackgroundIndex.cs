/*
 * Static holder for one image name, shared process-wide and null until assigned.
 */
namespace ElteVan.Mimicry.UI.Menus.Components
{
	public static class AuthBackgroundIndex
	{
		public static string imageName;
	}
}
