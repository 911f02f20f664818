// Stand-in for PostSharp (no weaving). The add-on imports these namespaces but calls nothing in them;
// each holds one internal marker so that its `using` compiles. No public member is declared here.
namespace PostSharp { internal static class NamespaceMarker { } }
namespace PostSharp.Aspects { internal static class NamespaceMarker { } }
namespace PostSharp.Aspects.Advices { internal static class NamespaceMarker { } }
namespace PostSharp.Patterns.Common { internal static class NamespaceMarker { } }
namespace PostSharp.Patterns.Contracts { internal static class NamespaceMarker { } }
namespace PostSharp.Patterns.Model { internal static class NamespaceMarker { } }
namespace PostSharp.Patterns.Diagnostics.Backends.Json { internal static class NamespaceMarker { } }
namespace PostSharp.Patterns.Diagnostics.Backends.NLog { internal static class NamespaceMarker { } }
namespace PostSharp.Patterns.Diagnostics.Backends.Universal { internal static class NamespaceMarker { } }
namespace PostSharp.Patterns.Diagnostics.Contexts { internal static class NamespaceMarker { } }
namespace PostSharp.Patterns.Diagnostics.Custom { internal static class NamespaceMarker { } }
namespace PostSharp.Patterns.Diagnostics.RecordBuilders { internal static class NamespaceMarker { } }
namespace PostSharp.Reflection { internal static class NamespaceMarker { } }
namespace PostSharp.Serialization { internal static class NamespaceMarker { } }
namespace PostSharp.Patterns.Formatters { internal static class NamespaceMarker { } }
