/*
 * Handles the data events of the test protocol form: before add, update or delete, a test protocol
 * document is built from the form and either validated or asked whether it may be deleted, and the
 * event is cancelled with a translated message when that fails. After an add, and before a delete
 * that is allowed, ten user data sources are cleared and control enablement is refreshed. An
 * update is split across two calls that share the instance fields tempForm and tempUdo: the before
 * handler fills them and leaves the form frozen on success, and the after handler writes the
 * document back, then thaws and releases that form. So UpdateBefore must run before UpdateAfter on
 * the same instance. Most handlers freeze the form while they work and release their COM
 * references in a finally block.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestProtocol;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    [EnableEvent("DORBEFEN_TestPrcl")]
    partial class TestProtocolDataEventHandler : ApplicationDataEvent
    {
        public TestProtocolDataEventHandler()
        { }
        /// <summary>
        /// Fills a fresh document from the form with LoadFromForm, then lets LoadToFormBeforeAdd
        /// decide. A false result or any exception calls SetBubbleEvent(false, ...), which stops
        /// the add and shows the translated add error.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops the form from redrawing while the document reads and writes it,
                // and the finally block always thaws it, so an exception cannot leave the form
                // frozen.
                form.Freeze(true);

                ITestProtocol udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TestProtocol);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);

                // A false result means the document rejected the form data, and
                // udo.ErrorDescription carries the reason into the message.
                if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                // The exception is also registered after the event is cancelled, so the failure is
                // logged as well as shown.
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                // Releases the COM reference taken from businessObjectInfo.CurrentForm.
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After an add, sets the ten user data sources to empty strings, so the next record does
        /// not start with the values of the one just added, and refreshes which controls are
        /// enabled.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var TPlGrTCDs = userDataSources.Item("TPlGrTCDs");
            var TPlGrNmDs = userDataSources.Item("TPlGrNmDs");
            var TplOTCDs = userDataSources.Item("TplOTCDs");
            var TPlItNmDs = userDataSources.Item("TPlItNmDs");
            var TPlItUmDs = userDataSources.Item("TPlItUmDs");
            var TPlRvNmDs = userDataSources.Item("TPlRvNmDs");
            var TPlWhNmDs = userDataSources.Item("TPlWhNmDs");
            var TPlTTTCDs = userDataSources.Item("TPlTTTCDs");
            var TPlTTNmDs = userDataSources.Item("TPlTTNmDs");
            var TPlUseDs = userDataSources.Item("TPlUseDs");

            try
            {
                form.Freeze(true);
                TestProtocolForm.SetControlsEnabled(form);
                TPlGrTCDs.ValueEx = "";
                TPlGrNmDs.ValueEx = "";
                TplOTCDs.ValueEx = "";
                TPlItNmDs.ValueEx = "";
                TPlItUmDs.ValueEx = "";
                TPlRvNmDs.ValueEx = "";
                TPlWhNmDs.ValueEx = "";
                TPlTTTCDs.ValueEx = "";
                TPlTTNmDs.ValueEx = "";
                // The empty catch ignores any failure while clearing, and the finally block still
                // runs.
                TPlUseDs.ValueEx = "";
            }
            catch
            {
            }
            finally
            {
                form.Freeze(false);
                // References are released in reverse order: the ten items first, then their parent
                // collections, then the form.
                Memory.ReleaseComObject(TPlUseDs);
                Memory.ReleaseComObject(TPlTTNmDs);
                Memory.ReleaseComObject(TPlTTTCDs);
                Memory.ReleaseComObject(TPlWhNmDs);
                Memory.ReleaseComObject(TPlRvNmDs);
                Memory.ReleaseComObject(TPlItUmDs);
                Memory.ReleaseComObject(TPlItNmDs);
                Memory.ReleaseComObject(TplOTCDs);
                Memory.ReleaseComObject(TPlGrNmDs);
                Memory.ReleaseComObject(TPlGrTCDs);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Unlike the other handlers, stores the form and document in tempForm and tempUdo for
        /// OnFormDataUpdateAfter and releases nothing. On success the form stays frozen; it is
        /// thawed here only when the update is vetoed or throws.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TestProtocol);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    // The update is cancelled, so the form is thawed here and not left frozen for
                    // the after handler.
                    tempForm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// First writes the document kept by OnFormDataUpdateBefore back with LoadToForm and thaws
        /// tempForm, which has stayed frozen since then. It then handles the event's own form: on
        /// success it sets OK mode and the "Load" user data source, and in every case it refreshes
        /// control enablement.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                // Here the failure is only shown on the status bar and registered; the event is
                // not cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }

            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // When the update failed, the mode and "Load" stay as they are, but controls are
                // still refreshed.
                if (businessObjectInfo.ActionSuccess)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    var dataSources = form.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    SAPbouiCOM.UserDataSource loadDs = null;
                    try
                    {
                        // If looking up "Load" fails, the catch creates it, so in both paths it
                        // ends up holding "8".
                        try
                        {
                            loadDs = userDataSources.Item("Load");
                            loadDs.Value = "8";
                        }
                        catch
                        {
                            // The new data source is a short number of length 5 and is given the
                            // same value as in the lookup path.
                            loadDs = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                            loadDs.Value = "8";
                        }
                    }
                    finally
                    {
                        // loadDs stays null if both the lookup and the Add failed, so it is
                        // released only when it was obtained.
                        if (loadDs != null)
                        {
                            Memory.ReleaseComObject(loadDs);
                        }
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
                TestProtocolForm.SetControlsEnabled(form);
            }
            finally
            {
                // Both the event's form and the form kept from the before event are released here.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Builds a document from the form and cancels the delete with a translated message when
        /// CanDelete returns false. Otherwise it clears the same ten user data sources and
        /// refreshes enablement before the delete goes ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                ITestProtocol udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TestProtocol);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                // The delete check is called through the IUDOBean interface, while the load calls
                // go through UIUDOBean.
                if (!((IUDOBean)udo).CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    var dataSources = form.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    var TPlGrTCDs = userDataSources.Item("TPlGrTCDs");
                    var TPlGrNmDs = userDataSources.Item("TPlGrNmDs");
                    var TplOTCDs = userDataSources.Item("TplOTCDs");
                    var TPlItNmDs = userDataSources.Item("TPlItNmDs");
                    var TPlItUmDs = userDataSources.Item("TPlItUmDs");
                    var TPlRvNmDs = userDataSources.Item("TPlRvNmDs");
                    var TPlWhNmDs = userDataSources.Item("TPlWhNmDs");
                    var TPlTTTCDs = userDataSources.Item("TPlTTTCDs");
                    var TPlTTNmDs = userDataSources.Item("TPlTTNmDs");
                    var TPlUseDs = userDataSources.Item("TPlUseDs");

                    try
                    {
                        TestProtocolForm.SetControlsEnabled(form);
                        TPlGrTCDs.ValueEx = "";
                        TPlGrNmDs.ValueEx = "";
                        TplOTCDs.ValueEx = "";
                        TPlItNmDs.ValueEx = "";
                        TPlItUmDs.ValueEx = "";
                        TPlRvNmDs.ValueEx = "";
                        TPlWhNmDs.ValueEx = "";
                        TPlTTTCDs.ValueEx = "";
                        TPlTTNmDs.ValueEx = "";
                        TPlUseDs.ValueEx = "";
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // These releases run only in the branch that allows the delete; the form
                        // itself is released in the outer finally block.
                        Memory.ReleaseComObject(TPlUseDs);
                        Memory.ReleaseComObject(TPlTTNmDs);
                        Memory.ReleaseComObject(TPlTTTCDs);
                        Memory.ReleaseComObject(TPlWhNmDs);
                        Memory.ReleaseComObject(TPlRvNmDs);
                        Memory.ReleaseComObject(TPlItUmDs);
                        Memory.ReleaseComObject(TPlItNmDs);
                        Memory.ReleaseComObject(TplOTCDs);
                        Memory.ReleaseComObject(TPlGrNmDs);
                        Memory.ReleaseComObject(TPlGrTCDs);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception during the check or the clearing cancels the delete with the
                // translated delete error.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record loads, the document is rebuilt from the form and applies its post-load
        /// changes with LoadToFormAfterLoad. The mode is then adjusted and the operation and
        /// refers-to combo boxes are filled from the loaded item and revision codes. Errors are
        /// only shown on the status bar and registered, because this event is not cancelled.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProtocol udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TestProtocol);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);

                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // View mode is kept so a read-only form stays read-only; any other mode becomes OK
                // mode, so the freshly loaded record does not count as changed.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                // The combos are filled from U_ItemCode and U_RevCode after the document has read
                // the form, so they match the loaded record.
                QualityControlTools.SetOperationComboBox(form, "trsOprCmb", udo.U_ItemCode, udo.U_RevCode);
                QualityControlTools.SetRefersToComboBox(form, "frqRefTCmb", udo.U_ItemCode, false);
                TestProtocolForm.SetControlsEnabled(form);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Returns true only when FormTypeEx exactly equals "DORBEFEN_TestPrcl"; the string
        /// comparison is case-sensitive, and a null type gives false.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrcl";
        }
    }
}
