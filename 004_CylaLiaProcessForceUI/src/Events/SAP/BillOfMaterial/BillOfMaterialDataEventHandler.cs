/*
 * Replaces the bill-of-materials form of type "672" with a master-data form once its data has
 * loaded. HandleEvent limits the handler to that form type. OnFormDataLoadAfter checks the
 * production setting and the licence, then calls OpenBOMFORM. OpenBOMFORM reads the item code from
 * the "OITT" data source and looks up the first BOM code for it. If a code is found it opens the
 * "DORBEFEN_2" form on it, then turns off bubbling and closes the original form after a delay.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.BillOfMaterial
{
    using System;
    using System.Windows.Forms;
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Queries;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.Licencing;
    using CylaLia.ProcessForce.API.UI;

    /// <summary>
    /// Class BillOfMaterialDataEventHandler.
    /// Implements the <see cref="CylaLia.Core.UI.Events.ApplicationDataEvent" />
    /// </summary>
    /// <seealso cref="CylaLia.Core.UI.Events.ApplicationDataEvent" />
    [EnableEvent("672")]
    class BillOfMaterialDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// When overridden in a derived class, do actions after the form data load.
        /// </summary>
        /// <param name="businessObjectInfo">The <see cref="T:CylaLia.Core.UI.Events.BusinessObjectInfo" />.</param>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Acts only when the three-level standard production setting is off for the
                // current user's signature; otherwise the form loads as usual.
                if (CylaLia.Core.DI.Queries.Query.Queries.IsStandardProductionEnabledSettingFromThreeLevels(string.Empty, ConnectionHolder.GetCompany(string.Empty).UserSignature) is false)
                {
                    // Any licence result other than AddonNotLicensed lets the redirect go ahead.
                    if (PermissionsManager.IsCurrentlyLoggedUserUIAllowed("DORBEFEN_2") == MissingLicenseType.AddonNotLicensed)
                        return;
                    OpenBOMFORM(businessObjectInfo);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Opens the form bom.
        /// </summary>
        /// <param name="binfo">The <see cref="BusinessObjectInfo" />.</param>
        public void OpenBOMFORM(PBusinessObjectInfo binfo)
        {
            try
            {
                // Row 0 holds the loaded record, and the code is trimmed of surrounding whitespace
                // before the lookup.
                string itemCode = binfo.CurrentForm.DataSources.DBDataSources.Item("OITT").GetValue("Code", 0).Trim();

                string bomCode = string.Empty;
                using (CTRecordset rst = CylaLia.ProcessForce.API.Queries.Query.SystemQueries.GetFirstBOMToOpen(string.Empty, itemCode))
                {
                    // An empty recordset leaves bomCode empty, so no form opens, but the original
                    // form still closes.
                    if (rst.RecordCount != 0)
                        bomCode = rst.Fields.Item(0).Value;
                }
                if (!string.IsNullOrEmpty(bomCode))
                {
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_2", bomCode, CylaLia.ProcessForce.API.Core.ObjectTypes.BillOfMaterial, false);
                }
                this.SetBubbleEvent(false);

                SAPbouiCOM.Form frm = binfo.CurrentForm;

                // The close waits one second on a separate task, and any exception thrown by Close
                // is discarded.
                new System.Threading.Tasks.Task(() =>
                {
                    try
                    {
                        System.Threading.Thread.Sleep(1000);
                        frm.Close();
                    }
                    catch { }
                }).Start();
            }
            catch (System.Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Matches the form type named in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "672";
        }
    }
}
