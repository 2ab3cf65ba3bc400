// Namespaces that the UI and Preloading files still import from another version; nothing lives in them.
namespace ElteVan.Utility { }
namespace ElteVan.Mimicry.Analytics.Handlers { }
namespace ElteVan.Mimicry.Audio.Constants { }
namespace ElteVan.Mimicry.Game.Matchmaking { }
namespace ElteVan.Mimicry.Internals.CleverAds { }
namespace ElteVan.Mimicry.Services { }
namespace ElteVan.Mimicry.UI.Controls { }
namespace ElteVan.Mimicry.UI.Data { }
namespace ElteVan.Mimicry.UI.Menus.Seasons.Premium { }
namespace ElteVan.Mimicry.UI.ScriptableObjects { }
namespace ElteVan.Mimicry.Utility.Auth { }
namespace ElteVan.Mimicry.Utility.DataStructures { }
namespace ElteVan.Mimicry.Utility.Input { }
namespace ElteVan.Mimicry.Utility.Logging { }
