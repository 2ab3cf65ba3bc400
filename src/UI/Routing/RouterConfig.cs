/*
 * Abstract scene component that supplies Router with its routes.
 */
using UnityEngine;

namespace ElteVan.Mimicry.UI.Routing
{
    public abstract class RouterConfig : MonoBehaviour
    {
        public abstract Route[] Routes { get; }
    }
}
