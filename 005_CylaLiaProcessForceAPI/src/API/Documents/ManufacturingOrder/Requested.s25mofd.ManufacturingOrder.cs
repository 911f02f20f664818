using System;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    /// <summary>
    /// A phantom of the order whose bill of materials the client does not have (the order screen's data
    /// handler catches it before an add and offers to synchronize the bills); the message names the phantom.
    /// </summary>
    public class PhantomSAPBomDoesntExistException : Exception
    {
        public PhantomSAPBomDoesntExistException(string message) : base(message)
        {
        }
    }

    /// <summary>The order's screen side (written from the order screen's data handler).</summary>
    public partial interface IUIManufacturingOrder
    {
        /// <summary>Writes the order, as read after a data event, to the form.</summary>
        void LoadToFormAferDataEvent(Form form);

        /// <summary>Opens or locks the order's revisions on the form by the order's status (with header: the order's own revision too).</summary>
        void EnableDisableRevisions(Form form, ManufacturingOrderStatus status, bool header = true);
    }

    public partial class ManufacturingOrder : IUIManufacturingOrder
    {
        // The component matrices of the order screen and their revision column.
        private static readonly string[] ComponentMatrices = { "Items", "CoProducts", "Scraps", "Phantoms" };
        private const string RevisionColumn = "col_10";

        /// <summary>Writes the order to the form, as the bill of materials' method of that name does.</summary>
        public void LoadToFormWithourRefreshingComboBoxes(Form form)
        {
            LoadToForm(form);
        }

        public void LoadToFormAferDataEvent(Form form)
        {
            LoadToFormAfterLoad(form);
        }

        // A judgement (no file tells the rule): revisions can be changed until the order is released.
        public void EnableDisableRevisions(Form form, ManufacturingOrderStatus status, bool header = true)
        {
            bool editable = status == ManufacturingOrderStatus.NotScheduled || status == ManufacturingOrderStatus.Scheduled;
            foreach (string matrixUid in ComponentMatrices)
            {
                var matrix = form.Items.Item(matrixUid).Specific as Matrix;
                matrix.Columns.Item(RevisionColumn).Editable = editable;
            }
            if (header)
            {
                form.Items.Item("Revision").Enabled = editable;
            }
        }

        /// <summary>The order's revision list: the revisions of the order's item (item details lines), in their order.</summary>
        public static void UIRefreshRevisionCombobox(Form form)
        {
            string itemCode = form.DataSources.DBDataSources.Item("@DORBEFEN_OMOR").GetValue("U_ItemCode", 0).Trim();
            var combo = form.Items.Item("Revision").Specific as ComboBox;
            while (combo.ValidValues.Count > 0)
            {
                combo.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }
            using (var rs = new CTRecordset(string.Empty))
            {
                rs.DoQuery("SELECT T1.\"U_Code\", T1.\"U_Description\" FROM \"@DORBEFEN_OIDT\" T0 " +
                    "INNER JOIN \"@DORBEFEN_IDT1\" T1 ON T1.\"Code\" = T0.\"Code\" WHERE T0.\"U_ItemCode\" = @p0 ORDER BY T1.\"LineId\"", itemCode);
                while (!rs.EoF)
                {
                    combo.ValidValues.Add(Convert.ToString(rs.Fields.Item("U_Code").Value), Convert.ToString(rs.Fields.Item("U_Description").Value));
                    rs.MoveNext();
                }
            }
        }
    }

    public partial interface IManufacturingOrderItems
    {
        /// <summary>Replaces the current line, a phantom, by the components of its bill of materials.</summary>
        void ExplodePhantom();
    }

    public partial class ManufacturingOrderItems
    {
        /// <summary>
        /// The current line's phantom goes to the order's phantoms and the line is replaced, at its place, by the item
        /// lines of the phantom's bill of materials (the bill of the line's revision, else the item's default for MRP):
        /// each with the bill line's quantity times the line's quantity over the bill's, its warehouse (else the
        /// phantom line's), revision and issue type, and the phantom line's sequence.
        /// </summary>
        // A judgement: no file tells how a phantom explodes; the components take no formula (the order recalculates none).
        public void ExplodePhantom()
        {
            var order = (ManufacturingOrder)MasterBean;
            int position = CurrentPos;
            string itemCode = U_ItemCode, revision = U_Revision, description = U_Description, warehouse = U_WhsCode, issueType = U_IssueType;
            int sequence = U_Sequence;
            double quantity = U_Result;

            var bill = (IBillOfMaterial)UdoFactoryClass.CreateDocument(MasterBean.Token, ObjectTypes.BillOfMaterial);
            int found = string.IsNullOrEmpty(revision)
                ? ((UDOBean)bill).GetByKey(ItemUtils.GetDefaultBOMForMrp(MasterBean.Token, itemCode))
                : ((BillOfMaterial)bill).GetByItemCodeAndRevision(itemCode, revision);
            if (found != 0)
            {
                throw new Exception(string.Format("The phantom {0} ({1}) has no bill of materials: {2}", itemCode, revision, ((UDOBean)bill).ErrorDescription));
            }
            double factor = bill.U_Quantity == 0 ? quantity : quantity / bill.U_Quantity;

            var phantoms = order.Phantoms;
            phantoms.SetCurrentLine(phantoms.Count - 1);
            if (phantoms.IsRowFilled())
            {
                phantoms.Add();
            }
            phantoms.U_ItemCode = itemCode;
            phantoms.U_Revision = revision;
            phantoms.U_Description = description;
            phantoms.U_WhsCode = warehouse;
            phantoms.U_IssueType = issueType;
            phantoms.U_Sequence = sequence;
            phantoms.U_Result = quantity;

            DelRowAtPos(position);
            int at = position;
            foreach (IBillOfMaterialItems component in bill.Items)
            {
                if (string.IsNullOrEmpty(component.U_ItemCode))
                {
                    continue;
                }
                AddRowAtPos(at++);
                U_ItemCode = component.U_ItemCode;
                U_Revision = component.U_Revision;
                U_Description = component.U_Description;
                U_WhsCode = string.IsNullOrEmpty(component.U_WhsCode) ? warehouse : component.U_WhsCode;
                U_IssueType = component.U_IssueType;
                U_Sequence = sequence;
                U_Result = component.U_Quantity * factor;
            }
        }
    }
}
