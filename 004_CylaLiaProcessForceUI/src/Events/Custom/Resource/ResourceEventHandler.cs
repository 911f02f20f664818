/*
 * Handles events for the form named in the EnableEvent attribute. The constructor registers item
 * IDs for validation and sets up resize and restore helpers. OnMatrixLoadBefore suppresses matrix
 * loads while a counter in the form's "Load" user data source is positive. Helper methods read a
 * header warehouse and check whether a warehouse has bins enabled.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Resource;

namespace CylaLia.ProcessForce.UI.Events.Custom.Resource
{
    [EnableEvent("DORBEFEN_Resource")]
    class ResourceEventHandler : ApplicationItemEvent
    {
        public ResourceEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new System.Collections.Generic.List<string>();
            ItemsToValidate.Add("rscPrpMtx");
            ItemsToValidate.Add("rscLToMtx");
            ItemsToValidate.Add("rscAttMtx");
            ItemsToValidate.Add("rscCodBox");
            ItemsToValidate.Add("DORBEFEN_RSC3");
            ItemsToValidate.Add("SqlQryCbx");
            ItemsToValidate.Add("WrnTabCmb");
            ItemsToValidate.Add("WrnFldTbx");
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new Tools.FormRestoreAdjustHelper();
        }


        private IResource GetResourceUdo(SAPbouiCOM.Form form)
        {
            // Creates an empty resource document, then fills it from the form's "header" data.
            var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource) as IResource;
            (udo as UIUDOBean).LoadFromForm(form, "header");
            return udo;
        }

        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // The counter allows a set number of skipped loads: a value of "2" suppresses two
                // loads (2→1→0), and the third goes through. A value that cannot be parsed throws,
                // and the empty catch lets the load proceed.
                var itemUID = System.Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (itemUID > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (itemUID - 1).ToString();
                }
            }
            catch (System.Exception)
            {
            }
        }

        public string GetWhs(bool issue, SAPbouiCOM.DBDataSources sources)
        {
            var ORSC = sources.Item("@DORBEFEN_ORSC");
            try
            {
                // Reads row 0 of the header table: the issue warehouse when issue is true,
                // otherwise the receipt-side column.
                return ORSC.GetValue(issue ? "U_WhsCode" : "U_RWhsCode", 0);
            }
            finally
            {
                // Runs in finally, so the COM data source is released even if GetValue throws.
                Memory.ReleaseComObject(ORSC);
            }
        }
        private bool HasBins(string whs)
        {
            var bins = QueryManager.ExecuteSimpleQuery<string>("", "OWHS", "BinActivat", "WhsCode", whs);
            // A null or empty result, such as for an unknown warehouse code, counts as no bins.
            if (string.IsNullOrEmpty(bins))
                return false;
            return bins.Equals("Y", System.StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
