/*
 * Replaces form type "672" with another master data form once its data has loaded, but only when
 * the three-level standard production setting is off and the current user passes the "DORBEFEN_2"
 * licence check. OnFormDataLoadAfter makes both checks and hands the event to OpenBOMFORM.
 * OpenBOMFORM reads the item code from the OITT data source, looks up the first BOM to open for
 * it, and opens that form. It then stops the event from bubbling and closes the original form
 * after a delay. HandleEvent limits all of this to form type "672".
 */
using System;
using CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.DI.Connection;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Queries.Query;
using CylaLia.Core.Licencing;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using Resources = ProcessForce.Resources;

namespace CylaLia.ProcessForce.UI.Events.SAP.BillOfMaterial
{
    [EnableEvent("672")]
    internal class BillOfMaterialDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // When the setting is on, nothing here runs and the load goes on normally.
                if (!Queries.IsStandardProductionEnabledSettingFromThreeLevels("", ConnectionHolder.GetCompany("").UserSignature))
                {
                    // A result of MissingLicenses returns early, so the original form stays open
                    // and the event still bubbles.
                    if (PermissionsManager.IsCurrentlyLoggedUserUIAllowed("DORBEFEN_2") ==
                        MissingLicenseType.MissingLicenses)
                        return;
                    OpenBOMFORM(businessObjectInfo);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }


        public void OpenBOMFORM(PBusinessObjectInfo binfo)
        {
            try
            {
                // The item code comes from row 0 of the OITT data source and is trimmed before the
                // lookup.
                var itemCode = binfo.CurrentForm.DataSources.DBDataSources.Item("OITT")
                    .GetValue("Code", 0)
                    .Trim();
                var code = "";
                // Only the first field of the first record is used, and code stays empty if the
                // query returns no rows.
                using (var rs = SystemQueries.GetFirstBOMToOpen(string.Empty, itemCode))
                {
                    if (rs.RecordCount != 0)
                    {
                        code = rs.Fields.Item(0).Value;
                    }
                }
                // With no BOM found, no form is opened, but the steps below still run and the
                // original form is still closed.
                if (!string.IsNullOrEmpty(code))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_2", code, ObjectTypes.BillOfMaterial, false);
                }
                SetBubbleEvent(false);
                var frm = binfo.CurrentForm;
                // Closing runs on a separate task after a 1000 ms pause, so this method returns
                // before the form closes, and any exception from Close is discarded.
                new System.Threading.Tasks.Task(() =>
                {
                    try
                    {
                        System.Threading.Thread.Sleep(1000);
                        frm.Close();
                    }
                    catch
                    {
                    }
                }).Start();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var result = (businessObjectInfo.FormTypeEx == "672");

                return result;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
