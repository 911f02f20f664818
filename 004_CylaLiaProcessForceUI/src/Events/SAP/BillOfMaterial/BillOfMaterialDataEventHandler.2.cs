/*
 * Handles the data-load of forms with FormTypeEx "672" and, when standard production is switched
 * off, hands the record over to a master-data form opened under "DORBEFEN_2". HandleEvent limits
 * the handler to that form type. OnFormDataLoadAfter checks the production setting and the
 * permission result. OpenBOMFORM then reads the loaded Code, looks up a form ID, opens that form
 * if one is found, stops event bubbling and closes the original form in the background.
 */
using System;
using System.Threading.Tasks;
using CylaLia.Core.Licencing;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.BillOfMaterial
{
    [CylaLia.Core.UI.Attributes.EnableEvent("672")]
    class BillOfMaterialDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// Runs after the standard bill-of-materials screen has loaded its record. It redirects
        /// only when standard production is off, and only after the permission check on "DORBEFEN_2".
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (!CylaLia.Core.DI.Queries.Query.Queries.IsStandardProductionEnabledSettingFromThreeLevels("", CylaLia.Core.Connection.ConnectionHolder.GetCompany("").UserSignature))
                {
                    // Redirects when the permission check returns any value other than
                    // MissingLicenseType.None.
                    if (CylaLia.Core.Licencing.PermissionsManager.IsCurrentlyLoggedUserUIAllowed("DORBEFEN_2") != CylaLia.Core.Licencing.MissingLicenseType.None)
                    {
                        OpenBOMFORM(businessObjectInfo);
                        SetBubbleEvent(false);
                    }
                }

            }
            catch (Exception ex)
            {

                throw;
            }
        }

        public void OpenBOMFORM(CylaLia.Core.UI.Events.PBusinessObjectInfo binfo)
        {
            try
            {
                // Row 0 of the OITT data source holds the loaded record, and Trim strips
                // surrounding whitespace before the code is used in the lookup.
                string code = binfo.CurrentForm.DataSources.DBDataSources.Item("OITT").GetValue("Code", 0).Trim();
                string formID = string.Empty;

                // Only the first column of the first row is read. An empty result leaves formID
                // empty, so no form opens, but the current form is still closed.
                using (var rs = CylaLia.ProcessForce.API.Queries.Query.SystemQueries.GetFirstBOMToOpen("", code))
                {
                    if (rs.RecordCount != 0)
                    {
                        formID = rs.Fields.Item(0).Value;
                    }

                }



                if (!string.IsNullOrEmpty(formID))
                {
                    CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_2", formID);
                }

                SetBubbleEvent(false);
                var frm = binfo.CurrentForm;
                // The close is delayed one second on a separate task instead of running inside the
                // event, and any exception from Close is swallowed.
                Task t = new Task(() => { try { System.Threading.Thread.Sleep(1000); frm.Close(); } catch { } });
                t.Start();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        
        /// <summary>
        /// Other form types never reach this handler's callbacks.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "672";
            }
            catch (Exception ex)
            {
                throw;
            }
        }



    }
}
