/*
 * Handles item events for one form type: it fills resource name columns of the form's "PerRes"
 * data table by looking up each code through technology utilities, and on resize it lets a
 * restore-adjustment helper process the event before resizing the form. The two fill methods hand
 * their lookup methods to a shared data-table tool as callbacks.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.Diagnoses;
using CylaLia.ProcessForce.API.ExceptionHandling;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.API.Extres;
using CylaLia.ProcessForce.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Documents.WaRe;
using CylaLia.ProcessForce.UI.WindowsFinder.GeneralWindowFinder;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Forms.FinishClosePO.PoComponent;
using CylaLia.ProcessForce.UI.Tools.FormLinker;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    /// <summary>
    /// Handles item events only for forms of type DORBEFEN_Operation.
    /// </summary>
    [EnableEvent("DORBEFEN_Operation")]
    public class OperationEventHandler : ApplicationItemEvent
    {
        public static void FillResPropname(Form frm)
        {
            // Pairs the U_PrpCode column with the PrpName column and passes
            // GetResourcePropertyName as the callback that turns a code into a name.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_PrpCode", "PrpName", GetResourcePropertyName);            ;   
        }

        public static string GetResourcePropertyName(string propertiesCode)
        {
            return ItemUtils.Technology.GetResourcePropertyName("",propertiesCode);
        }

        public static void FillResWordName(Form frm)
        {
            // Same pattern as FillResPropname, using the word code column, word name column and
            // GetResourceWordName as the lookup.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_WordCode", "U_WordName", GetResourceWordName);            ;   
        }

        public static string GetResourceWordName(string wordCode)
        {
            return ItemUtils.Technology.GetWordName("", wordCode);
        }


        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // When the helper's flag is set, this returns early and skips both the restore
            // handling and the resize.
            if(formRestoreAdjHelper.DisableEventAfterResize)
                return;

            var form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

            // The restore handling above runs every time, but the resizer only runs on visible
            // forms.
            if (form.Visible)
            {
                formresizer.Resize(ref form);
            }
        }
    }    
}
