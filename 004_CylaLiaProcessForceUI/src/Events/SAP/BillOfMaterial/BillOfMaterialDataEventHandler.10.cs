/*
 * Replaces the standard form of type 672 with the add-on's own master data form once its data
 * loads. This happens when the three-level standard production setting is off and the permission
 * check returns a value other than MissingLicenseType.None. It then looks up the first bill of
 * material for the loaded item code, opens that record in form DORBEFEN_2, stops the default
 * handling, and closes the original form a second later on a background task.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Queries.Query;
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.UI;
using System.Threading.Tasks;

namespace CylaLia.ProcessForce.UI.Events.SAP.BillOfMaterial
{
    [EnableEvent("672")]
    class BillOfMaterialDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (Query.Queries.IsStandardProductionEnabledSettingFromThreeLevels("", CylaLia.Core.Connection.ConnectionHolder.GetCompany().UserSignature) == false)
            {
                if (PermissionsManager.IsCurrentlyLoggedUserUIAllowed("DORBEFEN_2") != MissingLicenseType.None)
                {
                    {
                        OpenBOMFORM(businessObjectInfo);
                        SetBubbleEvent(false);
                    }
                }
            }
            else
            {
                return;
            }
        }
        public void OpenBOMFORM(PBusinessObjectInfo binfo)
        {
            // The item code comes from row 0 of the OITT data source, trimmed of padding.
            var itemCode = binfo.CurrentForm.DataSources.DBDataSources.Item("OITT").GetValue("Code", 0).Trim();
            var BOMCode = string.Empty;
            using (CTRecordset recordset = ProcessForce.API.Queries.Query.SystemQueries.GetFirstBOMToOpen(string.Empty, itemCode))
            {
                // With no matching record BOMCode stays empty and no form is opened, but the
                // original form is still closed below.
                if (recordset.RecordCount != 0)
                    BOMCode = recordset.Fields.Item(0).Value;
            }
            if (!string.IsNullOrEmpty(BOMCode))
            {
                CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_2", BOMCode, ObjectTypes.BillOfMaterial, false);
            }
            SetBubbleEvent(false);
            var frm = binfo.CurrentForm;
            // frm is captured before the task starts; the close waits one second and any exception
            // it throws is discarded.
            Task task = new Task(() =>
            {
                try
                {
                    System.Threading.Thread.Sleep(1000);
                    frm.Close();
                }
                catch (System.Exception)
                {
                }
            });
            task.Start();

        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "672";
        }
    }
}
