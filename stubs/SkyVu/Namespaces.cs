// Stand-in for namespaces of the maker's libraries that the game's files name in a using but take no type from.
// Each holds only this marker, so that those usings resolve; nothing of the game calls into them.

namespace SkyVu.UI { internal static class NamespaceMarker { } }
namespace SkyVu.GameEngine { internal static class NamespaceMarker { } }
namespace SkyVu.Common.Client.Unity { internal static class NamespaceMarker { } }
namespace SkyVu.Common.Data.Synchronizer.Models { internal static class NamespaceMarker { } }
namespace SkyVu.Common.Delegates { internal static class NamespaceMarker { } }
namespace SkyVuEngine.Core.Animation { internal static class NamespaceMarker { } }
namespace SkyVuEngine.Core.Event { internal static class NamespaceMarker { } }
namespace SkyVuEngine.SkyVuNetwork.Client.Api { internal static class NamespaceMarker { } }
namespace SkyVuEngine.SkyVuNetwork.Client.Models { internal static class NamespaceMarker { } }
namespace SkyVuEngine.SkyVuNetwork.Client.Managers.Items { internal static class NamespaceMarker { } }
namespace SkyVuEngine.SkyVuNetwork.Client.Managers.ItemsManager.Logic { internal static class NamespaceMarker { } }
