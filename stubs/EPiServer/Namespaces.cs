// Stand-in for the EPiServer CMS host (not the real product): namespaces of the host that the
// add-on imports without using any of their types; each needs a type to exist.
namespace EPiServer.Framework.Localization { internal static class NamespaceMarker { } }
namespace EPiServer.Framework.DataAnnotations { internal static class NamespaceMarker { } }
namespace EPiServer.Framework.Web { internal static class NamespaceMarker { } }
namespace EPiServer.Web.WebControls { internal static class NamespaceMarker { } }
namespace EPiServer.Cms.Shell { internal static class NamespaceMarker { } }
