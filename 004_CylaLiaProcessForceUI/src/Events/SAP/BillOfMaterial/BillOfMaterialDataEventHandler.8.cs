/*
 * When a form of type "672" has loaded its data and the three-level standard production setting is
 * off, reads the form's OITT Code, asks GetFirstBOMToOpen for a BOM code and opens the
 * "DORBEFEN_2" master data form with it. Event bubbling is stopped, and the original form is
 * closed about one second later from a background task.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Queries;
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.SAP.BillOfMaterial
{
    [EnableEvent("672")]
    class BillOfMaterialDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (CylaLia.Core.DI.Queries.Query.Queries.IsStandardProductionEnabledSettingFromThreeLevels("", ConnectionHolder.GetCompany("").UserSignature) == false)
            {
                // A license check that returns AdditionalList makes the handler return early,
                // leaving the loaded form as it is.
                if (PermissionsManager.IsCurrentlyLoggedUserUIAllowed("DORBEFEN_2") == MissingLicenseType.AdditionalList) { 
                    return;
                }
                OpenBOMFORM(businessObjectInfo);
                SetBubbleEvent(false);
            }
        }

        public void OpenBOMFORM(PBusinessObjectInfo binfo)
        {
            // Uses the first row of the OITT data source, with whitespace trimmed.
            var bomCode = binfo.CurrentForm.DataSources.DBDataSources.Item("OITT").GetValue("Code", 0).Trim();

            string newBomCode = string.Empty;
            using (var bsQuery = CylaLia.ProcessForce.API.Queries.Query.SystemQueries.GetFirstBOMToOpen(string.Empty, bomCode))
            {
                // Only the first field of the first row is read; with no rows newBomCode stays
                // empty and no form is opened.
                if (bsQuery.RecordCount != 0)
                    newBomCode = bsQuery.Fields.Item(0).Value;
            }
            if (!string.IsNullOrEmpty(newBomCode))
            {
                FormOpener.OpenMasterDataForm("DORBEFEN_2", newBomCode, CylaLia.ProcessForce.API.Core.ObjectTypes.BOM, false);
            }
            // Bubbling is stopped whether or not a form was opened.
            this.SetBubbleEvent(false);
           
            var frm = binfo.CurrentForm;

            // The close runs after this handler returns; any exception from Close is ignored.
            var task = new System.Threading.Tasks.Task(() => {
                try
                {
                    System.Threading.Thread.Sleep(1000);
                    frm.Close();
                }
                catch { }
            });
            task.Start();
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "672";
        }
    }
   
}
