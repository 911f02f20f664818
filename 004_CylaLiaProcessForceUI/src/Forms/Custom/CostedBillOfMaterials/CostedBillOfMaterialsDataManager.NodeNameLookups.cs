/*
 * Reads cell values from XML grid rows, where each cell holds a ColumnUid element beside a Value
 * element, and looks up item and routing details through external utility calls. Each cell lookup
 * returns the first cell whose ColumnUid matches, and First throws if the row has no such cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CostedBillOfMaterials
{
    public partial class CostedBillOfMaterialsDataManager
    {
        public static string GetElementCode(XElement element)
        {
             var headerValue = element.Descendants("ColumnUid").Where(x => x.Value == "itemCode").Select(x => x.Parent).Elements("Value").First().Value;
             // Drops the first character and then trims spaces, so " A100 " becomes "A100"; an
             // empty value makes Remove throw.
             headerValue = headerValue.Remove(0, 1).Trim(' ');
            return headerValue;
        }
        public static string GetAuxData(XElement element)
        {
             return element.Descendants("ColumnUid").Where(x => x.Value == "aux").Select(x => x.Parent).Elements("Value").First().Value;
        }
        public static XElement GetParent(XElement childNode,NodeType parentType)
        {
            // Reversing the earlier siblings makes the nearest preceding row get checked first.
            var parentsList = childNode.ElementsBeforeSelf().Reverse();
            // Returns the closest earlier row whose "type" cell equals the enum name, and throws
            // if no such row exists.
            return parentsList.SkipWhile(x => x.Descendants("ColumnUid").Where(y => y.Value == "type").Select(y => y.Parent).Elements("Value").First().Value != parentType.ToString() ? true: false ).First() ;
        }
        public static string GetParentCode(XElement element)
        {
            return element.Descendants("ColumnUid").Where(x => x.Value == "parentCode").Select(x => x.Parent).Elements("Value").First().Value;
                    
        }
        #region PostProcessingSteps
        private static int GetRowCount(XElement xml)
        {
            // Counts Row elements at any depth, not just direct children.
            return xml.Descendants("Row").Count();
        }
        #endregion

        private static string GetItemName(string itemCode)
        {
            return Core.DI.Tools.ItemUtils.GetItemName("", itemCode);

        }
        private static string GetItemUnitOfMeasure(string itemCode)
        {
            return CylaLia.Core.DI.Tools.ItemUtils.GetItemUnitOfMesure("", itemCode);
        }

        private static string GetRoutingName(string rtgCode)
        {
            return API.Tools.ItemUtils.Technology.GetRoutingName("", rtgCode);
        }

    }
}
