/*
 * Sets up the context-menu event at construction by adding a key-down handler to the inherited
 * chain and registering form type "2061".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    internal partial class ManufacturingOrderRelationsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public ManufacturingOrderRelationsContextMenuEventHandler()
        {
            // Each new instance of this handler adds its own new key-down handler instance to the
            // chain.
            base._Chain.Add(new ManufacturingOrderRelationsKeyDownEventHandler());
            Raised_FormTypes.Add("2061");
        }
    }
}
