/*
 * Redirects a loaded form of type "672" to the "DORBEFEN_2" master data form and then closes it.
 * After the form's data loads, and only when the standard production setting is off for the
 * current user and the "DORBEFEN_2" licence check does not report MissingLicenseType.Solution,
 * OpenBOMFORM reads the item code and queries for a bill of material code. It opens the master
 * data form for that code, stops the event from bubbling, and closes the original form one second
 * later on a separate task. HandleEvent limits the handler to form type "672".
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CylaLia.ProcessForce.UI.Events.SAP.BillOfMaterial
{
    /// <summary>
    ///   <para>Handles changes in business object data.</para>
    /// </summary>
    [EnableEvent("672")]
    internal class BillOfMaterialDataEventHandler : ApplicationDataEvent
    {
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The setting is looked up with the current company user's signature, so the
                // redirect depends on the logged-in user.
                if (!Core.DI.Queries.Query.Queries.IsStandardProductionEnabledSettingFromThreeLevels(string.Empty, Core.Connection.ConnectionHolder.GetCompany(string.Empty).UserSignature))
                {
                    if (PermissionsManager.IsCurrentlyLoggedUserUIAllowed("DORBEFEN_2") != MissingLicenseType.Solution)
                    {
                        OpenBOMFORM(businessObjectInfo);
                        // OpenBOMFORM has already called SetBubbleEvent(false), so this call
                        // repeats it.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log]
        public void OpenBOMFORM(PBusinessObjectInfo binfo)
        {
            try
            {
                // The item code comes from row 0 of the "OITT" data source and is trimmed before
                // it is used in the query.
                var itemCode = ((SAPbouiCOM.DBDataSource)binfo.CurrentForm.DataSources.DBDataSources.Item("OITT")).GetValue("Code", 0).Trim();
                string bomcode = string.Empty;
                // Only the first field of the first record is read; with zero records bomcode
                // stays empty and no form opens.
                using (CTRecordset query = API.Queries.Query.SystemQueries.GetFirstBOMToOpen(string.Empty,itemCode))
                {
                    if (query.RecordCount != 0)
                    {
                        bomcode = query.Fields.Item(0).Value;
                    }
                }
                if(!string.IsNullOrEmpty(bomcode))
                {
                    CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_2", bomcode, ObjectTypes.BillOfMaterial, false);
                }
               
                // This runs even when no bill of material was found, so the original form is still
                // closed in that case.
                SetBubbleEvent(false);

                // The form is kept in a local variable so that the task closes the form that
                // raised this event.
                var frm = binfo.CurrentForm;

                new Task(() =>
                {
                    try
                    {
                        // This handler returns before the one-second wait ends. Any exception from
                        // Close is swallowed.
                        Thread.Sleep(1000);
                        frm.Close();
                    }
                    catch { }
                }).Start();
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Events from any other form type are not handled.
                var accept = businessObjectInfo.FormTypeEx == "672";
                return accept;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
