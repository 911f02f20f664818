using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.API.Documents.BillOfMaterials.Synchronization
{
    /// <summary>
    /// Brings the client's bill of materials of an item (OITT/ITT1) in line with the add-on's bill of materials
    /// (written from its caller, the order screen's data handler, which restores the bills of an order's phantoms
    /// with it when the client lacks them).
    /// </summary>
    public static class BillOfMaterialsSynchronizer
    {
        /// <summary>
        /// Writes the bill (its code given) as the client's production bill of its item: the bill's quantity and
        /// warehouse, and one line per item line (item, quantity, warehouse, issued manually for issue type M, else
        /// by backflush). The client's bill is added when the item has none, else updated (with onlyWhenMissing an
        /// existing one is left as it is). What fails is returned as an error.
        /// </summary>
        // A judgement: no file tells the rule; the client keeps one bill per item, so the item's bill takes the
        // lines of the add-on's bill given (co-products, scraps and routings have no place in it).
        public static Result SynchronizeBillOfMaterials(string token, string bomCode, bool onlyWhenMissing)
        {
            var result = new Result();
            var bill = (IBillOfMaterial)UdoFactoryClass.CreateDocument(token, ObjectTypes.BillOfMaterial);
            if (((UDOBean)bill).GetByKey(bomCode) != 0)
            {
                result.Add(new Error(string.Format("The bill of materials {0} is not found: {1}", bomCode, ((UDOBean)bill).ErrorDescription)));
                return result;
            }

            Company company = ConnectionHolder.GetCompany(token);
            var tree = (ProductTrees)company.GetBusinessObject(BoObjectTypes.oProductTrees);
            bool exists = tree.GetByKey(bill.U_ItemCode);
            if (exists && onlyWhenMissing)
            {
                return result;
            }
            if (!exists)
            {
                tree.TreeCode = bill.U_ItemCode;
                tree.TreeType = BoItemTreeTypes.iProductionTree;
            }
            tree.Quantity = bill.U_Quantity;
            tree.Warehouse = bill.U_WhsCode;
            int used = 0;
            foreach (IBillOfMaterialItems line in bill.Items)
            {
                if (string.IsNullOrEmpty(line.U_ItemCode))
                {
                    continue;
                }
                if (used < tree.Items.Count)
                {
                    tree.Items.SetCurrentLine(used);
                }
                else
                {
                    tree.Items.Add();
                }
                used++;
                tree.Items.ItemCode = line.U_ItemCode;
                tree.Items.Quantity = line.U_Quantity;
                tree.Items.Warehouse = line.U_WhsCode;
                tree.Items.IssueMethod = string.Equals(line.U_IssueType, "M", StringComparison.OrdinalIgnoreCase)
                    ? BoIssueMethod.im_Manual : BoIssueMethod.im_Backflush;
            }
            // The client's lines past the bill's are removed.
            while (tree.Items.Count > Math.Max(used, 1))
            {
                tree.Items.SetCurrentLine(tree.Items.Count - 1);
                tree.Items.Delete();
            }
            if ((exists ? tree.Update() : tree.Add()) != 0)
            {
                result.Add(new Error(company.GetLastErrorDescription()));
            }
            return result;
        }
    }
}
