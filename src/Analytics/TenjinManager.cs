/*
 * Declares a MonoBehaviour with no members, so attaching it to a GameObject adds no behaviour of
 * its own.
 */
using ElteVan.Mimicry.Shop.Events;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using Io.AppMetrica;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace ElteVan.Mimicry.Analytics
{
    public class TenjinManager : MonoBehaviour
    {
    }
}
