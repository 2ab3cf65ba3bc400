// Namespaces under User that files still import from another version; nothing lives in them.
namespace ElteVan.Mimicry.User.Alert { }
namespace ElteVan.Mimicry.User.Data { }
namespace ElteVan.Mimicry.User.ItemDataObjects { }
namespace ElteVan.Mimicry.User.PlayFab.Financial { }
namespace ElteVan.Mimicry.User.PlayFab.PlayFabTasks { }
namespace ElteVan.Mimicry.User.Requests { }
namespace ElteVan.Mimicry.User.Validation { }
