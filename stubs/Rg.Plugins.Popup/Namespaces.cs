// Stand-in for Rg.Plugins.Popup (not served here): the views only name its namespaces, and use nothing in them.
namespace Rg.Plugins.Popup.Extensions { internal static class PopupExtensions { } }
namespace Rg.Plugins.Popup.Pages { internal static class PopupPages { } }
namespace Rg.Plugins.Popup.Services { internal static class PopupServices { } }
