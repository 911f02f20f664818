using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    // Brought from the first commit's ManufacturingOrderOperationBindEventHandler.9.cs (a repeat),
    // for the component operations handler; its built copy (.3.2) does not compile yet.
    internal partial class ManufacturingOrderOperationBindEventHandler
    {
        public static ItemDirection GetItemDirectionFormString(string type)
        {
            // Case-insensitive: "I", "in" and "IN" all map to In. Any other text, including empty,
            // maps to Out; a null type throws before the switch.
            switch (type.ToLower())
            {
                case "i":
                case "in":
                   return ItemDirection.In; 
                default:
                   return  ItemDirection.Out;
            }
        }
    }
}
