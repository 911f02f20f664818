/*
 * Handles item events for a resource form: it registers item IDs to validate, sets up resize and
 * restore helpers, and cancels matrix loads while a countdown stored in the form's "Load" user
 * data source is positive. Helpers build a resource document from the form header, read the
 * header's warehouse code, and look up whether a warehouse has bin locations enabled.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Helpers;
using SAPbouiCOM;
using CylaLia.ProcessForce;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Models.Identifications;
using CylaLia.ProcessForce.UI.Events.EditForm;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.CostAccounting;
using CylaLia.ProcessForce.DataBaseManagement;
using CylaLia.ProcessForce.Helpers.Attributes;
using CylaLia.ProcessForce.Requests;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Constructors;
using DLQuery = CylaLia.Core.DI.Database.QueryManager;

namespace CylaLia.ProcessForce.UI.Events.Custom.Resource
{
    [EnableEvent("DORBEFEN_Resource")]
    internal class ResourceEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ResourceEventHandler()
            : base()
        {
            isFormResizedForInitialization = true;
            // Item IDs of matrices, boxes and fields collected for validation.
            ItemsToValidate = new List<string>();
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


        private CylaLia.ProcessForce.API.Documents.Resource.IResource GetResourceUdo(Form form)
        {
            // Creates an empty resource document through the factory, then fills it from the
            // form's header section only.
            var obj = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Resource) as API.Documents.Resource.IResource;
            (obj as API.Core.UIUDOBean).LoadFromForm(form, new string[] { "header" });
            return obj;

        }

        #region EVENTS

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            #region Init

            var form = itemEvent.CurrentForm;

            #endregion Init

            try
            {
                // "Load" acts as a countdown of loads to cancel: a value of 2 cancels this load
                // and leaves 1, the next load is cancelled and leaves 0, and later loads proceed;
                // a non-numeric value throws and is caught, so the load goes ahead.
                var changingMatrix = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (changingMatrix > 0)
                {
                    this.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (changingMatrix - 1).ToString();
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                // Released in finally so the form reference is freed even when parsing fails.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        #endregion EVENTS

        public string GetWhs(bool issue, DBDataSources sources)
        {
            var udoHeaderDataSource = sources.Item("@DORBEFEN_ORSC");
            string whs;
            try
            {
                // Row 0 holds the header; issue selects U_WhsCode, otherwise U_RWhsCode.
                whs = udoHeaderDataSource.GetValue(issue ? "U_WhsCode" : "U_RWhsCode", 0);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(udoHeaderDataSource);
            }
            return whs;
        }

        private bool HasBins(string whs)
        {
            var binActivat = DLQuery.ExecuteSimpleQuery<string>("", "OWHS", "BinActivat", "WhsCode", whs);

            // A null or empty BinActivat result counts as no bins; only "Y", compared
            // case-insensitively, returns true.
            if (string.IsNullOrEmpty(binActivat))
            {
                return false;
            }
            return binActivat.Equals("Y", StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
