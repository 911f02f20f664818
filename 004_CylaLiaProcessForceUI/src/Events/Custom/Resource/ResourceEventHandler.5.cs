/*
 * Repositions labels on the resource form after each resize, once the shared restore helper and
 * the form resizer have run. It measures the gap between the two dimension labels and reuses it to
 * place the rule label one row above them.
 */
using System;
using CylaLia.ProcessForce.API;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.ARSSchedule.Nodes;
using CylaLia.Core.DI.Database.SqlQueryFactory;
using CylaLia.Core.DI.Database.SqlQueryFactory.Where.AND;
using CylaLia.Core.DI.Database.SqlQueryFactory.Where.Parts;
using CylaLia.Core.DI.Database.SqlQueryFactory.Parts;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.API.Documents.Resource.WorkingTimeDefinitionRules;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.UI.Core;
using CylaLia.ProcessForce.UI.AppMenus;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Utils.VersionManager;
using CylaLia.Core.UI.Enums;

namespace CylaLia.ProcessForce.UI.Events.Custom.Resource
{
    [Core.UI.Attributes.EnableEvent("DORBEFEN_Resource")]
    class ResourceEventHandler:Core.UI.Events.ApplicationItemEvent
    {
        #region Events

        /// <summary>
        /// OnFormResizeAfter(Form). Moves the "DisRuleLbl" label above the dimension labels and pins the warning label to the left.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            // While the helper reports that post-resize handling is disabled, everything is
            // skipped, including the resizer.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            // The restore helper sees the event before the resizer moves items, so the label
            // adjustments below work on positions both have already set.
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            


            formresizer.Resize(ref form);
            SAPbouiCOM.Items oItems = form.Items;
                SAPbouiCOM.Item Dis_rule1 = oItems.Item("DisRuleLbl");
                SAPbouiCOM.Item Dim_1 = oItems.Item("Dim1Lbl");
                SAPbouiCOM.Item Dim_2 = oItems.Item("Dim2Lbl");
                SAPbouiCOM.Item Warning_lbl = oItems.Item("WarningLbl");
                
                try
                {

                    //dim1.Top Is beetween dim1Lbl.Top+dim1Lbl.Height i dim1Lbl.Left. Same with dim 2.
                    //Distance is equal
                    //this is why we do not set dim2 and dim1
                    form.Freeze(true);
                    // Example: Dim1Lbl Top 100, Height 15 and Dim2Lbl Top 125 give a gap of 10.
                    // The rule label then gets Top 100 - 15 - 10 = 75. This uses Dim1Lbl's height,
                    // so equal spacing holds only if the rule label is the same height.
                    int Itemdistance = Dim_2.Top - Dim_1.Top - Dim_1.Height;
                    Dis_rule1.Top = Dim_1.Top - Dim_1.Height - Itemdistance;
                    Warning_lbl.Left = 10;
                }
                finally
                {
                    // Unfreezing sits in finally so the form is redrawn even if setting a position
                    // throws.
                    form.Freeze(false);
                   
                    // Only the item wrappers and the Items collection are released. The form comes
                    // from itemEvent and is left alone.
                    Memory.ReleaseComObject(Warning_lbl);
                    Memory.ReleaseComObject(Dis_rule1);
                    Memory.ReleaseComObject(Dim_1);
                    Memory.ReleaseComObject(Dim_2);
                    Memory.ReleaseComObject(oItems);

                }
            
        }
        #endregion
    }
}
