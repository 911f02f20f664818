/*
 * When the standard production setting is off, replaces form type 672 with a master data form. The
 * item handler hides the form before it loads. After data loads, the data handler checks the
 * user's "DORBEFEN_2" permission, looks up the first BOM for the form's item code and opens it,
 * then closes the hidden form on a background task. The setting is queried on every event, using
 * the current user's signature.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using SAPbouiCOM;
using System;
using CylaLia.Core.Licencing;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI;
using CylaLia.Core.DI;

namespace CylaLia.ProcessForce.UI.Events.SAP.BillOfMaterial
{
    [EnableEvent("672")]
    internal class BillOfMaterialDataEventHandler : ApplicationDataEvent
    {

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only acts when the setting is off; otherwise the standard form is left to behave
            // normally.
            if (!CylaLia.Core.DI.Queries.Query.Queries.IsStandardProductionEnabledSettingFromThreeLevels("", ConnectionHolder.GetCompany("").UserSignature))
            {
                // Any result other than NotMissing returns early, leaving the hidden form open.
                if (PermissionsManager.IsCurrentlyLoggedUserUIAllowed("DORBEFEN_2") != MissingLicenseType.NotMissing) return;
                OpenBOMFORM(businessObjectInfo);
                SetBubbleEvent(false);
            }
        }
        public void OpenBOMFORM(PBusinessObjectInfo binfo)
        {

            var itemCode = binfo.CurrentForm.DataSources.DBDataSources.Item("OITT").GetValue("Code", 0).Trim();
            var bomCode = string.Empty;
            using (var bom = CylaLia.ProcessForce.API.Queries.Query.SystemQueries.GetFirstBOMToOpen(string.Empty, itemCode))
            {
                // Takes the first field of the first record; an empty result leaves bomCode empty,
                // so no form opens.
                if (bom.RecordCount != 0) bomCode = bom.Fields.Item(0).Value;
            }
            if (!string.IsNullOrEmpty(bomCode))
                FormOpener.OpenMasterDataForm("DORBEFEN_2", bomCode);
            SetBubbleEvent(false);
            // closing forms creating and editing
            var frm = binfo.CurrentForm;
            // Closing waits one second on a separate task, so the event handler returns first; any
            // exception from Close is swallowed.
            new Task(() =>
            {
                try
                {
                    Thread.Sleep(1000);
                    frm.Close();
                }
                catch { }
            }).Start();
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "672";
        }
    }
    [EnableEvent("672")]
    internal class BillOfMaterialEventHandler : ApplicationItemEvent
    {

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (!CylaLia.Core.DI.Queries.Query.Queries.IsStandardProductionEnabledSettingFromThreeLevels("", ConnectionHolder.GetCompany("").UserSignature))
            {
                // Both visibility flags are cleared so the form stays hidden until the data
                // handler replaces it.
                itemEvent.CurrentForm.Visible = false;
                itemEvent.CurrentForm.VisibleEx = false;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "672";
        }
    }
}
