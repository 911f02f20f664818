// The handler's state that its pieces set and read: the form it last resized or switched the folder of, the
// order its grids sort in, the issue type a co-product or scrap cell had before a selection (its row and matrix,
// and whether it was taken), whether the attachment display button lets its click into the attachments through,
// and the query of the header item's revisions that its revision link lists (code, description, status as the
// caller's translated words, valid from and to; its callers read Code and Description, pass the item details
// code as @Code and the status words as @ACT, @BPO, @ENG and @OBS).

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    partial class BillOfMaterialsEventHandler
    {
        private Form form;

        private BoGridSortType SortType;

        private string comboValue;

        private int rowNumber;

        private string previousItemUID;

        private bool changed;

        private bool isDisplayAttachment;

        private readonly string itemActiveRevisionsQuery =
            "SELECT T0.\"U_Code\" AS \"Code\", T0.\"U_Description\" AS \"Description\", " +
            "CASE T0.\"U_Status\" WHEN 'ACT' THEN @ACT WHEN 'BPO' THEN @BPO WHEN 'ENG' THEN @ENG WHEN 'OBS' THEN @OBS END AS \"Status\", " +
            "T0.\"U_ValidFrom\" AS \"ValidFrom\", T0.\"U_ValidTo\" AS \"ValidTo\" " +
            "FROM \"@DORBEFEN_IDT1\" T0 WHERE T0.\"Code\" = @Code";
    }
}
