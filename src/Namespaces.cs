// Namespaces that the game's own files still import from another version; nothing lives in them.
namespace ElteVan.Mimicry.Character.Audio { }
namespace ElteVan.Mimicry.Character.PhotonSync { }
namespace ElteVan.Mimicry.Game.Objects { }
namespace ElteVan.Mimicry.Game.Reward { }
namespace ElteVan.Mimicry.Game.Round { }
namespace ElteVan.Mimicry.Game.Win { }
namespace ElteVan.Mimicry.GameReport { }
namespace ElteVan.Mimicry.Gameplay.Data { }
namespace ElteVan.Mimicry.Quest { }
namespace ElteVan.Mimicry.Settings.Audio { }
namespace ElteVan.Mimicry.Utility.Addressables { }
namespace ElteVan.Mimicry.Utility.Diagnostics { }
namespace ElteVan.Mimicry.Utility.Network { }
namespace ElteVan.Mimicry.Background.IAP { }
namespace ElteVan.Mimicry.Utility.Extensions.Values { }
