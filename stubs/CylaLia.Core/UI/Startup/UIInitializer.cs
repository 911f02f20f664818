// Replacement of the maker's framework (CylaLia.Core), written from its callers (the add-on's start,
// 004 src/Startup): the base of an add-on's initializer, and the namespaces the
// initializer imports but calls nothing in (one internal marker each, so that its `using` compiles).
using System;
using CylaLia.Core.Connection;

namespace CylaLia.Core.UI.Startup
{
    public abstract partial class UIInitializer
    {
        /// <summary>Runs the add-on's start steps once the client and the DI company are held by ConnectionHolder.</summary>
        public void Initialize()
        {
            if (ConnectionHolder.Application == null || ConnectionHolder.Company == null)
                throw new InvalidOperationException("The client and the DI company must be handed to ConnectionHolder first.");
            OnInitialize();
        }

        protected abstract void OnInitialize();
    }
}

namespace CylaLia.Core.UI.Controls.Grids { internal static class NamespaceMarker { } }
namespace CylaLia.Core.UI.Controls.Grids.Events { internal static class NamespaceMarker { } }
namespace CylaLia.Core.UI.Events.CustomGrid { internal static class NamespaceMarker { } }
namespace CylaLia.Core.UI.UDO { internal static class NamespaceMarker { } }
namespace CylaLia.Core.UI.ChooseFromLists { internal static class NamespaceMarker { } }
