/*
 * Handles the add, update, delete and load data events of complaint forms, and HandleEvent accepts
 * only forms whose type is DORBEFEN_Complaint. Before an add, update or delete, the handlers build
 * a complaint UDO from the form through UdoFactoryClass and let it check the data; a false result
 * or an exception cancels the action through SetBubbleEvent with a translated message. The two
 * update handlers share state: the before handler stores the form and UDO in tempForm and tempUdo,
 * and the after handler writes that UDO back to the same form and then releases it. After an add
 * and before an allowed delete, twelve user data sources are emptied. After a load, controls are
 * enabled according to the quality-test flag, the status and the complaint type.
 */
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Exceptions;
using CylaLia.Core;
using CylaLia.Core.Translations;
using CylaLia.Core.Callbacks.UI;
using CylaLia.ProcessForce.API.WINAPI.Tools;
using CylaLia.ProcessForce.API.WINAPI.GlobalTools;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.QualityControl.Complaint;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Complaint
{
    /// <summary>
    /// Complaint UDO and Form events handler class
    /// </summary>
	[EnableEvent("DORBEFEN_Complaint")]
    partial class ComplaintDataEventHandler : ApplicationDataEvent
    {
        public ComplaintDataEventHandler() { }

        /// <summary>
        /// Cancels the add when the UDO rejects the form data. The form is frozen while the UDO
        /// reads from it and writes back, so screen updates are held until the finally block.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form activeForm = businessObjectInfo.CurrentForm;
                try
                {
                    activeForm.Freeze(true);
                    // The UDO starts empty, and LoadFromForm fills it from the form's current
                    // values. LoadToFormBeforeAdd both checks the data and may write values back
                    // before the add goes on.
                    IComplaint udo = (IComplaint)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_Complaint);
                    ((UIUDOBean)udo).LoadFromForm(activeForm);
                    if (!((UIUDOBean)udo).LoadToFormBeforeAdd(activeForm))
                        base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
                catch (Exception ex)
                {
                    // Any exception while building or checking the UDO cancels the add as well,
                    // showing its message and logging it.
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Runs on success and on failure, so the form is never left frozen once it has
                    // been frozen. Its COM reference is released only after unfreezing.
                    activeForm.Freeze(false);
                    Tools.Memory.ReleaseComObject(activeForm);
                }
            }
            catch (Exception Exc)
            {
                // The outer catch rethrows unchanged, so errors from reading CurrentForm reach the
                // caller.
                throw;
            }
        }

        /// <summary>
        /// After an add, empties the twelve user data sources listed below, so they are blank on
        /// the form once the add is done.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form activeForm = businessObjectInfo.CurrentForm;
                DataSource activeDs = activeForm.DataSources;
                UserDataSources userDs = activeDs.UserDataSources;
                // If any of these names does not exist, Item throws before the inner try. The
                // exception is then rethrown to the caller, and the form has not been frozen yet.
                UserDataSource BpName = userDs.Item("BpNamDs");
                UserDataSource BpCName = userDs.Item("BpCNamDs");
                UserDataSource ItmName = userDs.Item("ItmNamDs");
                UserDataSource OrgId = userDs.Item("OrgIdDs");
                UserDataSource OrgFrN = userDs.Item("OrgFrNDs");
                UserDataSource OrgLsN = userDs.Item("OrgLsNDs");
                UserDataSource OrgFlN = userDs.Item("OrgFlNDs");
                UserDataSource OwnId = userDs.Item("OwnIdDs");
                UserDataSource OwnFrN = userDs.Item("OwnFrNDs");
                UserDataSource OwnLsN = userDs.Item("OwnLsNDs");
                UserDataSource OwnFlN = userDs.Item("OwnFlNDs");
                UserDataSource DocNum = userDs.Item("DocNumDs");
                try
                {
                    activeForm.Freeze(true);
                    // Errors while clearing are swallowed by the empty catch. Sources after the
                    // one that failed keep their old values.
                    BpName.ValueEx = "";
                    BpCName.ValueEx = "";
                    ItmName.ValueEx = "";
                    OrgId.ValueEx = "";
                    OrgFrN.ValueEx = "";
                    OrgLsN.ValueEx = "";
                    OrgFlN.ValueEx = "";
                    OwnId.ValueEx = "";
                    OwnFrN.ValueEx = "";
                    OwnLsN.ValueEx = "";
                    OwnFlN.ValueEx = "";
                    DocNum.ValueEx = "";
                }
                catch (Exception exc)
                {
                }
                finally
                {
                    activeForm.Freeze(false);
                    // Releases run in the reverse order of acquisition: each UserDataSource first,
                    // then the collection, then DataSources, and the form last.
                    Tools.Memory.ReleaseComObject(DocNum);
                    Tools.Memory.ReleaseComObject(OwnFlN);
                    Tools.Memory.ReleaseComObject(OwnLsN);
                    Tools.Memory.ReleaseComObject(OwnFrN);
                    Tools.Memory.ReleaseComObject(OwnId);
                    Tools.Memory.ReleaseComObject(OrgFlN);
                    Tools.Memory.ReleaseComObject(OrgLsN);
                    Tools.Memory.ReleaseComObject(OrgFrN);
                    Tools.Memory.ReleaseComObject(OrgId);
                    Tools.Memory.ReleaseComObject(ItmName);
                    Tools.Memory.ReleaseComObject(BpCName);
                    Tools.Memory.ReleaseComObject(BpName);
                    Tools.Memory.ReleaseComObject(userDs);
                    Tools.Memory.ReleaseComObject(activeDs);
                    Tools.Memory.ReleaseComObject(activeForm);
                }
            }
            catch (Exception Exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Keeps the form and a UDO loaded from it in the shared fields tempForm and tempUdo, which
        /// OnFormDataUpdateAfter reads. The form is released here only when the update is
        /// cancelled; on success the after handler releases it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (IComplaint)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_Complaint);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                // A false result from LoadToFormBeforeUpdate cancels the update with the UDO's
                // ErrorDescription as the message.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception Exc)
            {
                // An exception also cancels the update. tempForm is released before the error is
                // logged.
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", Exc.Message));
                Tools.Memory.ReleaseComObject(tempForm);
                ExceptionHandler.RegisterError(Exc.Message, true, Exc);
            }
        }

        /// <summary>
        /// Writes tempUdo back into tempForm and unfreezes it. A failure is shown on the status bar
        /// and logged, but it does not stop the rest of this handler.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception Exc)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Exc.Message);
                ExceptionHandler.RegisterError(Exc.Message, true, Exc);
            }
            // tempForm is released here in every case, whether LoadToForm succeeded or not.
            Tools.Memory.ReleaseComObject(tempForm);

            // A fresh form reference is taken from businessObjectInfo for the mode and data-source
            // changes below, and it has its own release in the finally block.
            Form activeForm = businessObjectInfo.CurrentForm;
            try
            {
                activeForm.Freeze(true);
                // The mode and "Load" are changed only when the update succeeded; otherwise only
                // the unfreeze and release in the finally block run. This block has no catch, so
                // errors from Freeze or Mode propagate after the finally block.
                if (businessObjectInfo.ActionSuccess)
                {
                    activeForm.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        activeForm.DataSources.UserDataSources.Item("Load").Value = "4"; // if not set navigation is forbidden 
                        // Called with false after the update, the same as at the end of
                        // OnFormDataLoadAfter.
                        Documents.QualityControl.Complaint.Complaint.UpdateAutoManagedAttribute(businessObjectInfo.CurrentForm, false);
                    }
                    catch (Exception Exc)
                    {
                        // If reading or setting "Load" throws, the handler assumes the data source
                        // does not exist yet. It adds it as a short number of size 5 and sets "4"
                        // again. An error from UpdateAutoManagedAttribute also lands here; when
                        // "Load" already exists, that error is logged instead.
                        try
                        {
                            activeForm.DataSources.UserDataSources.Item("Load").Value = "4";
                            ExceptionHandler.RegisterError(Exc.Message, true, Exc);
                        }
                        catch
                        {
                            activeForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                            activeForm.DataSources.UserDataSources.Item("Load").Value = "4";// if not set navigation is forbidden                        
                        }
                    }
                }
            }
            finally
            {
                activeForm.Freeze(false);
                Tools.Memory.ReleaseComObject(activeForm);
            }
        }
        
        /// <summary>
        /// Stops the delete when the UDO's CanDelete returns false. Otherwise it empties the same
        /// twelve user data sources as OnFormDataAddAfter and lets the delete go on.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form delForm = businessObjectInfo.CurrentForm;

                try
                {
                    delForm.Freeze(true);
                    // A local tempUdo, separate from the shared field of the same name that the
                    // update handlers use.
                    IComplaint tempUdo = (IComplaint)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_Complaint);
                    ((UIUDOBean)tempUdo).LoadFromForm(delForm);
                    if (!((IUDOBean)tempUdo).CanDelete())
                    {
                        // Refusal cancels the delete with a translated message and leaves the data
                        // sources untouched.
                        base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                    else
                    {
                        DataSource activeDs = delForm.DataSources;
                        UserDataSources userDs = activeDs.UserDataSources;
                        UserDataSource BpName = userDs.Item("BpNamDs");
                        UserDataSource BpCName = userDs.Item("BpCNamDs");
                        UserDataSource ItmName = userDs.Item("ItmNamDs");
                        UserDataSource OrgId = userDs.Item("OrgIdDs");
                        UserDataSource OrgFrN = userDs.Item("OrgFrNDs");
                        UserDataSource OrgLsN = userDs.Item("OrgLsNDs");
                        UserDataSource OrgFlN = userDs.Item("OrgFlNDs");
                        UserDataSource OwnId = userDs.Item("OwnIdDs");
                        UserDataSource OwnFrN = userDs.Item("OwnFrNDs");
                        UserDataSource OwnLsN = userDs.Item("OwnLsNDs");
                        UserDataSource OwnFlN = userDs.Item("OwnFlNDs");
                        UserDataSource DocNum = userDs.Item("DocNumDs");
                        try
                        {
                            // As in the add handler, the empty catch ignores clearing errors, and
                            // sources after a failing one stay unchanged.
                            BpName.ValueEx = "";
                            BpCName.ValueEx = "";
                            ItmName.ValueEx = "";
                            OrgId.ValueEx = "";
                            OrgFrN.ValueEx = "";
                            OrgLsN.ValueEx = "";
                            OrgFlN.ValueEx = "";
                            OwnId.ValueEx = "";
                            OwnFrN.ValueEx = "";
                            OwnLsN.ValueEx = "";
                            OwnFlN.ValueEx = "";
                            DocNum.ValueEx = "";
                        }
                        catch
                        {
                        }
                        finally
                        {
                            // Only the data source objects are released here. The form itself is
                            // unfrozen and released by the outer finally block.
                            Tools.Memory.ReleaseComObject(DocNum);
                            Tools.Memory.ReleaseComObject(OwnFlN);
                            Tools.Memory.ReleaseComObject(OwnLsN);
                            Tools.Memory.ReleaseComObject(OwnFrN);
                            Tools.Memory.ReleaseComObject(OwnId);
                            Tools.Memory.ReleaseComObject(OrgFlN);
                            Tools.Memory.ReleaseComObject(OrgLsN);
                            Tools.Memory.ReleaseComObject(OrgFrN);
                            Tools.Memory.ReleaseComObject(OrgId);
                            Tools.Memory.ReleaseComObject(ItmName);
                            Tools.Memory.ReleaseComObject(BpCName);
                            Tools.Memory.ReleaseComObject(BpName);
                            Tools.Memory.ReleaseComObject(userDs);
                            Tools.Memory.ReleaseComObject(activeDs);
                        }
                    }
                }
                catch (Exception Exc)
                {
                    // An exception anywhere, including a lookup of a missing data source name,
                    // cancels the delete and is logged.
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", Exc.Message));
                    ExceptionHandler.RegisterError(Exc.Message, true, Exc);
                }
                finally
                {
                    delForm.Freeze(false);
                    Tools.Memory.ReleaseComObject(delForm);
                }
            }
            catch (Exception Exc)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, lets the UDO refresh the form and then sets which controls are
        /// enabled. The UDO is created before the try, so an error from CreateDocument propagates
        /// without freezing the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form activeForm = businessObjectInfo.CurrentForm;
            IComplaint udo = (IComplaint)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_Complaint);
            try
            {
                activeForm.Freeze(true);
                ((UIUDOBean)udo).LoadFromForm(activeForm);
                ((UIUDOBean)udo).LoadToFormAfterLoad(activeForm);
                // A form in view mode stays in view mode, and any other mode becomes OK mode after
                // loading.
                if (activeForm.Mode != BoFormMode.fm_VIEW_MODE)
                    activeForm.Mode = BoFormMode.fm_OK_MODE;

                // SetControls looks the form up again by FormUID instead of using activeForm, and
                // releases its own reference.
                SetControls(businessObjectInfo.FormUID, udo);
            }
            catch (Exception Exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", Exc.Message);
                ExceptionHandler.RegisterError(Exc.Message, true, Exc);
            }
            finally
            {
                activeForm.Freeze(false);
                Tools.Memory.ReleaseComObject(activeForm);
            }
            // Runs after the form reference above has been released, using a new CurrentForm
            // reference. It is outside any try, so its errors reach the caller.
            Documents.QualityControl.Complaint.Complaint.UpdateAutoManagedAttribute(businessObjectInfo.CurrentForm, false);
        }

        /// <summary>
        /// Only forms of type DORBEFEN_Complaint are handled by this class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Exact, case-sensitive comparison. For example, "DORBEFEN_complaint" would not be
                // handled.
                return (businessObjectInfo.FormTypeEx == "DORBEFEN_Complaint");
            }
            catch(Exception Exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Enables or disables form items from the UDO's fields. Each of the three groups has its
        /// own try, so an error in one group is logged and the next group still runs.
        /// </summary>
        private void SetControls(string formUid, IComplaint udo)
        {
            // This lookup is outside every try. If it throws, the exception leaves the method and
            // the form is not released at the end.
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(formUid);
            try
            {
                // The test box is enabled only for exactly "Y". Any other value, such as "N", an
                // empty string or null, disables it.
                if(udo.U_QualityTest != "Y")
                    form.Items.Item("QcTestTbx").Enabled = false;
                else
                    form.Items.Item("QcTestTbx").Enabled = true;
            }
            catch (Exception Exc)
            {
                ExceptionHandler.RegisterError(Exc.Message, true, Exc);
            }
            try
            {
                // For each of the four known statuses, only the matching date box is enabled; for
                // example, "OH" enables only OnHDatTbx. An unknown status matches no case and
                // leaves all four boxes as they were.
                switch (udo.U_Status)
                {
                    case "CR": // Created
                        {
                            form.Items.Item("CrdDatTbx").Enabled = true;
                            form.Items.Item("StrDatTbx").Enabled = false;
                            form.Items.Item("OnHDatTbx").Enabled = false;
                            form.Items.Item("CldDatTbx").Enabled = false;
                        } break;
                    case "ST": // Started
                        {
                            form.Items.Item("CrdDatTbx").Enabled = false;
                            form.Items.Item("StrDatTbx").Enabled = true;
                            form.Items.Item("OnHDatTbx").Enabled = false;
                            form.Items.Item("CldDatTbx").Enabled = false;
                        } break;
                         case "OH": // On Hold
                        {
                            form.Items.Item("CrdDatTbx").Enabled = false;
                            form.Items.Item("StrDatTbx").Enabled = false;
                            form.Items.Item("OnHDatTbx").Enabled = true;
                            form.Items.Item("CldDatTbx").Enabled = false;
                        } break;
                        case "CL": // Closed
                        {
                            form.Items.Item("CrdDatTbx").Enabled = false;
                            form.Items.Item("StrDatTbx").Enabled = false;
                            form.Items.Item("OnHDatTbx").Enabled = false;
                            form.Items.Item("CldDatTbx").Enabled = true;
                        } break;
                }
            }
            catch (Exception Exc)
            {
                ExceptionHandler.RegisterError(Exc.Message, true, Exc);
            }
            try
            {
                // Types "C" and "S" enable both business partner fields, and "I" disables them.
                // Any other type leaves both fields unchanged.
                switch (udo.U_ComplaintType)
                {
                    case "C":
                    case "S":
                        {
                            form.Items.Item("BpCodTbx").Enabled = true;
                            form.Items.Item("BpCPerTbx").Enabled = true;
                        }
                        break;
                    case "I":
                        {
                            // For type "I" the business partner code and contact code are reset on
                            // the UDO object only. SetControls itself does not write the UDO back
                            // to the form.
                            udo.U_BpCode = "";
                            udo.U_BpContactCode = 0;
                            form.Items.Item("BpCodTbx").Enabled = false;
                            form.Items.Item("BpCPerTbx").Enabled = false;
                        }
                        break;
                }
            }
            catch (Exception Exc)
            {
                ExceptionHandler.RegisterError(Exc.Message, true, Exc);
            }
            // Reached whenever the form lookup succeeded, because every error after it is caught
            // by one of the three groups.
            Tools.Memory.ReleaseComObject(form);
        }
    }
}
