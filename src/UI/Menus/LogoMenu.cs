/*
 * Shows the logo for two seconds, then replaces the current route with "/auth".
 */
using System.Collections;
using ElteVan.Mimicry.UI.Routing;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Menus
{
	public class LogoMenu : BaseMenu
    {
        private IEnumerator Start()
        {
            yield return new WaitForSeconds(2f);
            
            router.Replace("/auth");
        }
    }
}
