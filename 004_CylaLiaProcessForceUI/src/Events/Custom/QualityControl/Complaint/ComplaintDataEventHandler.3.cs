/*
 * Handles data events for the complaint form type by checking and adjusting the form around add,
 * update, delete and load. The delete, add-before, update-before and load handlers each get a
 * complaint document from the factory and fill it from the current form with LoadFromForm. The
 * document then checks or rewrites the form. In the before events, a false result or an exception
 * cancels the action through SetBubbleEvent with a translated message. An update spans two events:
 * the before handler stores the form and document in fields, and the after handler reads them, so
 * it depends on the before handler having run first for the same update. Handlers release the COM
 * objects they obtained, most of them in finally blocks after unfreezing the form.
 */
using System;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Complaint;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;

using SAPbouiCOM;
using BoDataType = SAPbouiCOM.BoDataType;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Complaint
{
    /// <summary>
    /// HandleEvent compares FormTypeEx against this same string, so the two values go together.
    /// </summary>
    [EnableEvent("DORBEFEN_Complaint")]
    class ComplaintDataEventHandler : ApplicationDataEvent
    {
        public ComplaintDataEventHandler()
            : base()
        {

        }
        /// <summary>
        /// Runs before a complaint is added. The document reads the form's values, and
        /// LoadToFormBeforeAdd decides whether the add may go on. A false result cancels the add
        /// and shows the document's ErrorDescription. An exception also cancels it, and the error
        /// is registered as well.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IComplaint udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint);
                udo.LoadFromForm(form, true);

                if (!udo.LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                // The form is released in finally after unfreezing, so it is released on success,
                // on a refused add and on an exception alike.
                Memory.ReleaseComObject(form);
            }

        }

        /// <summary>
        /// Runs after an add and blanks twelve user data sources: business partner name fields,
        /// item name, origin and owner id and name parts, and document number. This leaves none of
        /// their values from the record just added. The Item lookups sit outside the try, so a
        /// missing data source throws before the form is frozen and before any release runs.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            DataSource ds = form.DataSources;
            UserDataSources userDataSources = ds.UserDataSources;
            // businessPartner
            UserDataSource bpNamUserDataSource = userDataSources.Item("BpNamDs");
            UserDataSource bpCNamUserDataSource = userDataSources.Item("BpCNamDs");
            // items
            UserDataSource itmNamUserDataSource = userDataSources.Item("ItmNamDs");
            // origin
            UserDataSource orgIdUserDataSource = userDataSources.Item("OrgIdDs");
            UserDataSource orgFrNUserDataSource = userDataSources.Item("OrgFrNDs");
            UserDataSource orgLsNUserDataSource = userDataSources.Item("OrgLsNDs");
            UserDataSource orgFlNUserDataSource = userDataSources.Item("OrgFlNDs");
            // owner
            UserDataSource ownIdUserDataSource = userDataSources.Item("OwnIdDs");
            UserDataSource ownFrNUserDataSource = userDataSources.Item("OwnFrNDs");
            UserDataSource ownLsNUserDataSource = userDataSources.Item("OwnLsNDs");
            UserDataSource ownFlNUserDataSource = userDataSources.Item("OwnFlNDs");
            UserDataSource docNumUserDataSource = userDataSources.Item("DocNumDs");

            try
            {
                form.Freeze(true);
                bpNamUserDataSource.ValueEx = "";
                bpCNamUserDataSource.ValueEx = "";
                itmNamUserDataSource.ValueEx = "";
                orgIdUserDataSource.ValueEx = "";
                orgFrNUserDataSource.ValueEx = "";
                orgLsNUserDataSource.ValueEx = "";
                orgFlNUserDataSource.ValueEx = "";
                ownIdUserDataSource.ValueEx = "";
                ownFrNUserDataSource.ValueEx = "";
                ownLsNUserDataSource.ValueEx = "";
                ownFlNUserDataSource.ValueEx = "";
                docNumUserDataSource.ValueEx = "";
            }
            catch
            {
            }
            finally
            {
                form.Freeze(false);
                // Releases run in reverse order of acquisition: each data source first, then the
                // collection, the DataSource and finally the form.
                Memory.ReleaseComObject(docNumUserDataSource);
                Memory.ReleaseComObject(ownFlNUserDataSource);
                Memory.ReleaseComObject(ownLsNUserDataSource);
                Memory.ReleaseComObject(ownFrNUserDataSource);
                Memory.ReleaseComObject(ownIdUserDataSource);
                Memory.ReleaseComObject(orgFlNUserDataSource);
                Memory.ReleaseComObject(orgLsNUserDataSource);
                Memory.ReleaseComObject(orgFrNUserDataSource);
                Memory.ReleaseComObject(orgIdUserDataSource);
                Memory.ReleaseComObject(itmNamUserDataSource);
                Memory.ReleaseComObject(bpCNamUserDataSource);
                Memory.ReleaseComObject(bpNamUserDataSource);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Document built in OnFormDataUpdateBefore and written back into the form by
        /// OnFormDataUpdateAfter; each update overwrites it.
        /// </summary>
        private IComplaint tempUdo;
        /// <summary>
        /// Form captured in OnFormDataUpdateBefore for use in OnFormDataUpdateAfter; it is released
        /// in the before handler only when the update is cancelled there.
        /// </summary>
        private SAPbouiCOM.Form tempForm;
        /// <summary>
        /// Runs before an update. It stores the current form and a document filled from it in the
        /// fields, then asks LoadToFormBeforeUpdate to check the form. A false result cancels the
        /// update with the document's ErrorDescription. On success the form is deliberately kept
        /// unreleased because the after handler still uses it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint);
                tempUdo.LoadFromForm(tempForm, true);

                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                Memory.ReleaseComObject(tempForm);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// The form was never frozen in OnFormDataUpdateBefore, yet Freeze(false) is called here on
        /// the stored form in both the success and the error path. The stored form is released
        /// here, like the form in the other handlers.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Writes the stored document's values back into the stored form once the update
                // has run.
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            

            Memory.ReleaseComObject(tempForm);
            // A fresh form reference from the event is used for the mode and "Load" changes, since
            // the stored one was released just above.
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Only a successful update sets OK mode and the "Load" value; a failed one just
                // unfreezes and releases the form.
                if (businessObjectInfo.ActionSuccess)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;

                    // Records whether Item found the "Load" data source and its value was set, so
                    // the catch can tell which call failed.
                    bool loadSet = false;
                    try
                    {
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                        loadSet = true;
                        // If Item succeeds but this call throws, the catch leaves the existing
                        // "Load" as it is.
                        CylaLia.ProcessForce.API.Documents.QualityControl.Complaint.Complaint.UpdateAutoManagedAttribute(businessObjectInfo.CurrentForm, false);
                    }
                    catch
                    {
                        // When Item threw, the "Load" data source does not exist yet, so it is
                        // created as a short number of size 5 and then set to "4".
                        // UpdateAutoManagedAttribute is not retried in that case.
                        if (!loadSet)
                        {
                            form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                            form.DataSources.UserDataSources.Item("Load").Value = "4";
                        }
                    }
                }
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
            
            

        }
        /// <summary>
        /// Runs before a delete. When CanDelete returns false, the delete is cancelled with a
        /// translated message that carries no detail. Otherwise it blanks the same twelve user data
        /// sources as OnFormDataAddAfter and lets the delete go on. An exception also cancels the
        /// delete and is registered.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IComplaint udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint);
                udo.LoadFromForm(form, true);
                if (!udo.CanDelete())
                {
                    // The user data sources are left untouched when the delete is refused.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    DataSource ds = form.DataSources;
                    UserDataSources userDataSources = ds.UserDataSources;
                    // businessPartner
                    UserDataSource bpNamUserDataSource = userDataSources.Item("BpNamDs");
                    UserDataSource bpCNamUserDataSource = userDataSources.Item("BpCNamDs");
                    // items
                    UserDataSource itmNamUserDataSource = userDataSources.Item("ItmNamDs");
                    // origin
                    UserDataSource orgIdUserDataSource = userDataSources.Item("OrgIdDs");
                    UserDataSource orgFrNUserDataSource = userDataSources.Item("OrgFrNDs");
                    UserDataSource orgLsNUserDataSource = userDataSources.Item("OrgLsNDs");
                    UserDataSource orgFlNUserDataSource = userDataSources.Item("OrgFlNDs");
                    // owner
                    UserDataSource ownIdUserDataSource = userDataSources.Item("OwnIdDs");
                    UserDataSource ownFrNUserDataSource = userDataSources.Item("OwnFrNDs");
                    UserDataSource ownLsNUserDataSource = userDataSources.Item("OwnLsNDs");
                    UserDataSource ownFlNUserDataSource = userDataSources.Item("OwnFlNDs");
                    UserDataSource docNumUserDataSource = userDataSources.Item("DocNumDs");
                    try
                    {
                        bpNamUserDataSource.ValueEx = "";
                        bpCNamUserDataSource.ValueEx = "";
                        itmNamUserDataSource.ValueEx = "";
                        orgIdUserDataSource.ValueEx = "";
                        orgFrNUserDataSource.ValueEx = "";
                        orgLsNUserDataSource.ValueEx = "";
                        orgFlNUserDataSource.ValueEx = "";
                        ownIdUserDataSource.ValueEx = "";
                        ownFrNUserDataSource.ValueEx = "";
                        ownLsNUserDataSource.ValueEx = "";
                        ownFlNUserDataSource.ValueEx = "";
                        docNumUserDataSource.ValueEx = "";
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // Only the data sources and their containers are released here; the outer
                        // finally releases the form.
                        Memory.ReleaseComObject(docNumUserDataSource);
                        Memory.ReleaseComObject(ownFlNUserDataSource);
                        Memory.ReleaseComObject(ownLsNUserDataSource);
                        Memory.ReleaseComObject(ownFrNUserDataSource);
                        Memory.ReleaseComObject(ownIdUserDataSource);
                        Memory.ReleaseComObject(orgFlNUserDataSource);
                        Memory.ReleaseComObject(orgLsNUserDataSource);
                        Memory.ReleaseComObject(orgFrNUserDataSource);
                        Memory.ReleaseComObject(orgIdUserDataSource);
                        Memory.ReleaseComObject(itmNamUserDataSource);
                        Memory.ReleaseComObject(bpCNamUserDataSource);
                        Memory.ReleaseComObject(bpNamUserDataSource);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(ds);
                    }
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs after a record is loaded. The document is filled from the form, and
        /// LoadToFormAfterLoad adjusts the form. The form is switched to OK mode unless it is in
        /// view mode, and then SetControls sets which fields are editable. Errors are only shown on
        /// the status bar and registered, since a load cannot be cancelled at this point. The
        /// factory call is outside the try, so a failure there is not caught here.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IComplaint udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint);
            try
            {
                form.Freeze(true);
                udo.LoadFromForm(form, true);
                udo.LoadToFormAfterLoad(form);
                // View mode is kept as is; any other mode, such as one set while loading, becomes
                // OK mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                // SetControls looks up the form again by its UID, so it does not depend on the
                // reference released in the finally below.
                SetControls(businessObjectInfo.FormUID, udo);   
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
            // Runs after the finally on a new CurrentForm reference, so it runs even when the load
            // handling above failed, and outside the freeze.
            CylaLia.ProcessForce.API.Documents.QualityControl.Complaint.Complaint.UpdateAutoManagedAttribute(businessObjectInfo.CurrentForm, false);
        }

        /// <summary>
        /// Returns true only for the complaint form type; other forms' data events are not handled
        /// here.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Complaint";
        }

        /// <summary>
        /// Sets which input boxes are enabled from the document's quality test flag, status and
        /// complaint type. Each of the three settings has its own try, so a failure in one, such as
        /// a missing item, is registered while the others still run. The form fetched by UID is
        /// released at the end.
        /// </summary>
        private void SetControls(string formUid, IComplaint udo)
        {
            var form = ConnectionHolder.Application.Forms.Item(formUid);

            // Quality Test flag
            try
            {
                // Any value other than "Y", including an empty string or null, disables QcTestTbx.
                if (udo.U_QualityTest != "Y")
                {
                    form.Items.Item("QcTestTbx").Enabled = false;
                }
                else
                {
                    form.Items.Item("QcTestTbx").Enabled = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            // according to status
            try
            {
                // Exactly one of the four date boxes is enabled, the one matching the status. For
                // example, status "OH" enables only OnHDatTbx. A status outside these four cases
                // leaves every date box in its previous state.
                switch (udo.U_Status)
                {
                    case "CR":
                        {
                            form.Items.Item("CrdDatTbx").Enabled = true;
                            form.Items.Item("StrDatTbx").Enabled = false;
                            form.Items.Item("OnHDatTbx").Enabled = false;
                            form.Items.Item("CldDatTbx").Enabled = false;
                            break;
                        }
                    case "ST":
                        {
                            form.Items.Item("CrdDatTbx").Enabled = false;
                            form.Items.Item("StrDatTbx").Enabled = true;
                            form.Items.Item("OnHDatTbx").Enabled = false;
                            form.Items.Item("CldDatTbx").Enabled = false;
                            break;
                        }
                    case "OH":
                        {
                            form.Items.Item("CrdDatTbx").Enabled = false;
                            form.Items.Item("StrDatTbx").Enabled = false;
                            form.Items.Item("OnHDatTbx").Enabled = true;
                            form.Items.Item("CldDatTbx").Enabled = false;
                            break;
                        }
                    case "CL":
                        {
                            form.Items.Item("CrdDatTbx").Enabled = false;
                            form.Items.Item("StrDatTbx").Enabled = false;
                            form.Items.Item("OnHDatTbx").Enabled = false;
                            form.Items.Item("CldDatTbx").Enabled = true;
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            // according to Claim Type
            try
            {
                // Types "C" and "S" enable both business partner boxes. Type "I" disables them and
                // clears U_BpCode and U_BpContactCode on the passed document object. Any other
                // value changes nothing.
                switch (udo.U_ComplaintType)
                {
                    case "C":
                    case "S":
                        {
                            form.Items.Item("BpCodTbx").Enabled = true;
                            form.Items.Item("BpCPerTbx").Enabled = true;
                            break;
                        }
                    case "I":
                        {
                            // Only the document object is changed here; this method writes nothing
                            // from it back into the form.
                            udo.U_BpCode = "";
                            udo.U_BpContactCode = 0;
                            form.Items.Item("BpCodTbx").Enabled = false;
                            form.Items.Item("BpCPerTbx").Enabled = false;
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            Memory.ReleaseComObject(form);
        }
    }
}
