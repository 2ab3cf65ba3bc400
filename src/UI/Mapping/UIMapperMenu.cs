/*
 * Menu that initializes its UIMapperHandler in Awake unless that is already done. It starts
 * editing on each enable and stops editing on each disable, after the base menu's OnDisable.
 */
using ElteVan.Mimicry.UI.Routing;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Mapping
{
    public class UIMapperMenu : BaseMenu
    {
        [SerializeField]
        private UIMapperHandler mapperHandler;

        protected override void Awake()
        {
            base.Awake();

            if (mapperHandler.Initialized == false)
                mapperHandler.Initialize();
        }

        private void OnEnable()
        {
            mapperHandler.StartEdit();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            mapperHandler.StopEdit();
        }
    }
}
