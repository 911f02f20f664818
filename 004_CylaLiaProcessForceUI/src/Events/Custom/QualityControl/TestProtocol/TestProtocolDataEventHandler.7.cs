/*
 * Handles the SAP Business One form-data events (add, update, delete and load) for the test
 * protocol form type that HandleEvent accepts. Before an add, update or delete, each handler
 * builds a fresh test protocol document from the form's current values. That document then
 * validates or prepares the form, and failure is reported through SetBubbleEvent(false, ...) with
 * a translated message. An update spans two calls: OnFormDataUpdateBefore freezes the form and
 * stores it and the document in the shared fields tempForm and tempUdo, and OnFormDataUpdateAfter
 * reuses them, so the before call must run first. After an add, and on a permitted delete, the
 * same ten user data sources are cleared; after a load, combo boxes and control states are
 * refreshed.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Core.Events.Handlers;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestProtocol;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    [EnableEvent("DORBEFEN_TestPrcl")]
    internal partial class TestProtocolDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// Builds a throwaway document from the form and lets LoadToFormBeforeAdd check or prepare
        /// the form; a false result reports the document's ErrorDescription, and an exception
        /// reports its message, both through SetBubbleEvent(false, ...).
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;

                try
                {
                    // Freeze(true) is paired with the Freeze(false) in finally, so redrawing
                    // resumes even when validation throws.
                    form.Freeze(true);
                    ITestProtocol tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QCTestProtocol);

                    (tempUdo as UIUDOBean).LoadFromForm(form);
                    // LoadFromForm must run first so that LoadToFormBeforeAdd works on the values
                    // the user entered.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));

                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    // The exception is both reported through the bubble message and registered; it
                    // is not rethrown.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// After an add, recomputes control enablement and blanks ten user data sources, without
        /// checking ActionSuccess.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var ds = form.DataSources;
                var uDs = ds.UserDataSources;
                var oGrCode = uDs.Item("TPlGrTCDs");
                var oGrName = uDs.Item("TPlGrNmDs");
                var oOpCode = uDs.Item("TplOTCDs");
                var oItemName = uDs.Item("TPlItNmDs");
                var oItemUoM = uDs.Item("TPlItUmDs");
                var oRevName = uDs.Item("TPlRvNmDs");
                var oWhName = uDs.Item("TPlWhNmDs");
                var oTplTTCode = uDs.Item("TPlTTTCDs");
                var oTplTTName = uDs.Item("TPlTTNmDs");
                var oTplsukdName = uDs.Item("TPlUseDs");
                try
                {
                    // Any error while clearing is ignored here, so the release block below still
                    // runs and nothing is reported.
                    form.Freeze(true);
                    TestProtocolForm.SetControlsEnabled(form);
                    oGrCode.ValueEx = "";
                    oGrName.ValueEx = "";
                    oOpCode.ValueEx = "";
                    oItemName.ValueEx = "";
                    oItemUoM.ValueEx = "";
                    oRevName.ValueEx = "";
                    oWhName.ValueEx = "";
                    oTplTTCode.ValueEx = "";
                    oTplTTName.ValueEx = "";
                    oTplsukdName.ValueEx = "";
                }
                catch
                {
                }
                finally
                {
                    form.Freeze(false);
                    // Every COM object obtained above is released in reverse order of acquisition,
                    // ending with the form.
                    Memory.ReleaseComObject(oTplsukdName);
                    Memory.ReleaseComObject(oTplTTName);
                    Memory.ReleaseComObject(oTplTTCode);
                    Memory.ReleaseComObject(oWhName);
                    Memory.ReleaseComObject(oRevName);
                    Memory.ReleaseComObject(oItemUoM);
                    Memory.ReleaseComObject(oItemName);
                    Memory.ReleaseComObject(oOpCode);
                    Memory.ReleaseComObject(oGrName);
                    Memory.ReleaseComObject(oGrCode);
                    Memory.ReleaseComObject(uDs);
                    Memory.ReleaseComObject(ds);
                    Memory.ReleaseComObject(form);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// First half of the update pair: on success it leaves the form frozen and keeps form and
        /// document in tempForm and tempUdo for OnFormDataUpdateAfter; it unfreezes the form itself
        /// only when validation fails or throws.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);

                try
                {
                    // Kept in the shared field rather than a local because OnFormDataUpdateAfter
                    // calls LoadToForm on this same instance.
                    tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QCTestProtocol);

                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                        // Unfreezes here because the success path leaves the form frozen for the
                        // after handler to release.
                        tempForm.Freeze(false);

                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    tempForm.Freeze(false);
                }
            }

            catch
            {
                throw;
            }

        }

        /// <summary>
        /// Second half of the update pair: writes tempUdo back into tempForm and releases the
        /// freeze taken in OnFormDataUpdateBefore, then, on ActionSuccess, switches to OK mode and
        /// sets "Load" to "8" before recomputing control enablement.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    // A failure here is only shown on the status bar and registered; execution
                    // continues to the mode and control updates below.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }

                // This form reference is fetched anew from businessObjectInfo and released in the
                // finally below.
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    if (businessObjectInfo.ActionSuccess)
                    {
                        // The mode is changed only when the update succeeded; otherwise it is left
                        // untouched.
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                        SAPbouiCOM.DataSource ds = form.DataSources;
                        SAPbouiCOM.UserDataSources uDs = ds.UserDataSources;
                        try
                        {
                            try
                            {
                                // Item throws when "Load" does not exist yet; the catch then
                                // creates it as a short number of size 5 and sets it, so the first
                                // successful update adds the source and later updates reuse it.
                                uDs.Item("Load").Value = "8";
                            }
                            catch
                            {
                                uDs.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                                uDs.Item("Load").Value = "8";
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(uDs);
                            Memory.ReleaseComObject(ds);
                        }
                    }
                    // Runs whether or not the update succeeded.
                    TestProtocolForm.SetControlsEnabled(form);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// The delete is allowed only when the document built from the form reports CanDelete;
        /// otherwise the translated cannot-be-deleted message goes to SetBubbleEvent(false, ...).
        /// When it is allowed, the same ten user data sources as in OnFormDataAddAfter are cleared.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ITestProtocol tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QCTestProtocol);

                    (tempUdo as UIUDOBean).LoadFromForm(form);
                    if (!tempUdo.CanDelete())
                    {
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                    else
                    {
                        SAPbouiCOM.DataSource ds = form.DataSources;
                        SAPbouiCOM.UserDataSources uDs = ds.UserDataSources;
                        SAPbouiCOM.UserDataSource oGrCode = uDs.Item("TPlGrTCDs");
                        SAPbouiCOM.UserDataSource oGrName = uDs.Item("TPlGrNmDs");
                        SAPbouiCOM.UserDataSource oOpCode = uDs.Item("TplOTCDs");
                        SAPbouiCOM.UserDataSource oItemName = uDs.Item("TPlItNmDs");
                        SAPbouiCOM.UserDataSource oItemUoM = uDs.Item("TPlItUmDs");
                        SAPbouiCOM.UserDataSource oRevName = uDs.Item("TPlRvNmDs");
                        SAPbouiCOM.UserDataSource oWhName = uDs.Item("TPlWhNmDs");
                        SAPbouiCOM.UserDataSource oTplTTCode = uDs.Item("TPlTTTCDs");
                        SAPbouiCOM.UserDataSource oTplTTName = uDs.Item("TPlTTNmDs");
                        SAPbouiCOM.UserDataSource oTplsukdName = uDs.Item("TPlUseDs");
                        try
                        {
                            // Errors while clearing are swallowed, so they neither block the
                            // delete nor skip the releases.
                            TestProtocolForm.SetControlsEnabled(form);
                            oGrCode.ValueEx = "";
                            oGrName.ValueEx = "";
                            oOpCode.ValueEx = "";
                            oItemName.ValueEx = "";
                            oItemUoM.ValueEx = "";
                            oRevName.ValueEx = "";
                            oWhName.ValueEx = "";
                            oTplTTCode.ValueEx = "";
                            oTplTTName.ValueEx = "";
                            oTplsukdName.ValueEx = "";
                        }
                        catch
                        {
                        }
                        finally
                        {
                            // Only the data source objects are released here; the form is released
                            // by the outer finally after unfreezing.
                            Memory.ReleaseComObject(oTplsukdName);
                            Memory.ReleaseComObject(oTplTTName);
                            Memory.ReleaseComObject(oTplTTCode);
                            Memory.ReleaseComObject(oWhName);
                            Memory.ReleaseComObject(oRevName);
                            Memory.ReleaseComObject(oItemUoM);
                            Memory.ReleaseComObject(oItemName);
                            Memory.ReleaseComObject(oOpCode);
                            Memory.ReleaseComObject(oGrName);
                            Memory.ReleaseComObject(oGrCode);
                            Memory.ReleaseComObject(uDs);
                            Memory.ReleaseComObject(ds);
                        }
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);

                }
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// Rebuilds the document from the freshly loaded form and lets LoadToFormAfterLoad fill the
        /// form. Unless the form is in view mode, it then switches to OK mode. Finally it populates
        /// the operation and refers-to combo boxes and sets the control states.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            try
            {
                try
                {
                    form = businessObjectInfo.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        ITestProtocol tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QCTestProtocol);
                        (tempUdo as UIUDOBean).LoadFromForm(form);

                        (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                        // A form in view mode keeps that mode; any other mode becomes OK mode.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        {
                            form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                        }

                        // The combo contents depend on U_ItemCode and U_RevCode read by
                        // LoadFromForm, so these calls must follow it.
                        QualityControlTools.SetOperationComboBox(form, "trsOprCmb", tempUdo.U_ItemCode, tempUdo.U_RevCode);
                        QualityControlTools.SetRefersToComboBox(form, "frqRefTCmb", tempUdo.U_ItemCode, false);
                        TestProtocolForm.SetControlsEnabled(form);
                        FormTools.SetControlsOnQCTestProtocolForm(form, tempUdo);
                    }
                    catch(Exception ex)
                    {
                        // Load errors do not propagate; they are shown on the status bar and
                        // registered, and the finally block still unfreezes and releases the form.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(form);
                    }
                }
                catch
                {
                    throw;
                }
            }

            catch
            {
                throw;
            }

        }

        /// <summary>
        /// The comparison uses string ==, so it is exact and case-sensitive, and a null FormTypeEx
        /// yields false.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms of type "DORBEFEN_TestPrcl" are handled; this must match the EnableEvent
                // attribute on the class.
                return (businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrcl");
            }
            catch
            {
                throw;
            }
        }
    }
}
