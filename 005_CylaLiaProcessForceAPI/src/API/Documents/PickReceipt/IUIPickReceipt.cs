using System.Collections.Generic;

namespace CylaLia.ProcessForce.API.Documents.PickReceipt
{
    /// <summary>The pick receipt as its screen's context menus read it.</summary>
    public interface IUIPickReceipt : IPickReceipt
    {
        /// <summary>
        /// The documents that the pick receipt's lines are posted to, once each, in the codes the pick order
        /// messenger takes: "11111112222" for lines of a manufacturing order (base type 999000001: a goods
        /// receipt for production).
        /// </summary>
        List<string> GetOutputDocumentTypes();
    }

    public partial class PickReceipt : IUIPickReceipt
    {
        public List<string> GetOutputDocumentTypes()
        {
            var types = new List<string>();
            foreach (IPickReceiptRequiredItems line in RequiredItems)
            {
                if (!string.IsNullOrEmpty(line.U_ItemCode) && line.U_BaseType == "999000001" && !types.Contains("11111112222"))
                    types.Add("11111112222");
            }
            return types;
        }
    }
}
