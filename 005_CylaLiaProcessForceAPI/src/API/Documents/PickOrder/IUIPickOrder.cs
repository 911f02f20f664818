using System.Collections.Generic;

namespace CylaLia.ProcessForce.API.Documents.PickOrder
{
    /// <summary>The pick order as its screen's context menus read it.</summary>
    public interface IUIPickOrder : IPickOrder
    {
        /// <summary>
        /// The documents that the pick order's lines are posted to, once each, in the codes the pick order
        /// messenger takes: "15" for lines to deliver (a delivery, U_DocType 15), "11111111111" for lines of a
        /// manufacturing order (base type 999000001: a goods issue for production) and "11111113333" for lines
        /// of a maintenance order (base type 999000004: a goods issue for maintenance).
        /// </summary>
        List<string> GetOutputDocumentTypes();
    }

    public partial class PickOrder : IUIPickOrder
    {
        public List<string> GetOutputDocumentTypes()
        {
            var types = new List<string>();
            foreach (IPickOrderRequiredItems line in RequiredItems)
            {
                if (string.IsNullOrEmpty(line.U_ItemCode))
                    continue;
                string type = line.U_DocType == "15" ? "15"
                    : line.U_BaseType == "999000001" ? "11111111111"
                    : line.U_BaseType == "999000004" ? "11111113333" : null;
                if (type != null && !types.Contains(type))
                    types.Add(type);
            }
            return types;
        }
    }
}
