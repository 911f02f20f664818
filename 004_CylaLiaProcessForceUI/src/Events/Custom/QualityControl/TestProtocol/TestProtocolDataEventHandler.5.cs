/*
 * Handles data events for forms whose type is "DORBEFEN_TestPrcl", as chosen by HandleEvent.
 * Before an add, update or delete, a test protocol object is created by the factory and filled
 * from the form with LoadFromForm. It then checks or adjusts the form, and a failure cancels the
 * event through SetBubbleEvent(false, message). The update pair shares state through the tempForm
 * and tempUdo fields: the before step fills them and, on success, leaves the form frozen, and the
 * after step writes the object back, unfreezes, then releases tempForm and sets it to null. After
 * an add, and before an allowed delete, ten user data sources are cleared and the control states
 * are set again; after a load, the object's values are pushed to the form and its combo boxes are
 * filled.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using CylaLia.Core.Translations;
using CylaLia.Core.Add.UI.Extensions;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestProtocol;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    [EnableEvent("DORBEFEN_TestPrcl")]
    internal partial class TestProtocolDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Any false result or exception cancels the add with the translated "AddError" message. In
        /// the exception case the error is also registered, and the finally block always unfreezes
        /// the form and releases its COM reference.
        /// </summary>
        [Log("extreeme")]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm;
            ITestProtocol udo;

            oForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing here pairs with Freeze(false) in the finally block, so the form is
                // redrawn only once, even when an exception is thrown.
                oForm.Freeze(true);
                udo = UdoFactoryClass.CreateDocument("", ObjectTypes.udoTestProtocol);
                ((UIUDOBean)udo).LoadFromForm(oForm, true);
                // A false result means the object rejected the form data; its ErrorDescription
                // becomes the argument of the cancel message.
                if (!((UIUDOBean)udo).LoadToFormBeforeAdd(oForm))
                {
                    this.SetBubbleEvent(false,
                        Translation.GetTranslatedMessage(
                            "DORBEFEN_ProcessForceForm_AddError",
                            (object)udo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
                Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// This handler does not check ActionSuccess. It re-applies the control states and empties
        /// the ten listed user data sources. Any error in that step is swallowed by the empty
        /// catch, so it never reaches the user.
        /// </summary>
        [Log("extreeme")]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm;

            oForm = businessObjectInfo.CurrentForm;
            var dataSources = oForm.DataSources;
            var userDataSources = dataSources.UserDataSources;
            // The data sources are looked up before the try block, so a name that is not on the
            // form throws before any freeze.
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
                oForm.Freeze(true);
                TestProtocolForm.SetControlsEnabled(oForm);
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
                // References are released child first: the ten sources, then the UserDataSources
                // collection, then DataSources, then the form itself.
                oForm.Freeze(false);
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
                Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// On success the form stays frozen and is kept in tempForm, along with tempUdo, for
        /// OnFormDataUpdateAfter. Only the failure paths unfreeze it here, and this method releases
        /// nothing.
        /// </summary>
        [Log("extreeme")]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);

                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.udoTestProtocol);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false,
                        Translation.GetTranslatedMessage(
                            "DORBEFEN_ProcessForceForm_UpdateError",
                            (object)tempUdo.ErrorDescription));
                    // Unfreezing happens only on the rejection path. After a successful check, the
                    // freeze started above lasts until OnFormDataUpdateAfter.
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                tempForm.Freeze(false);
            }
        }


        /// <summary>
        /// Works in two stages. First it writes tempUdo back into tempForm and ends the freeze left
        /// by OnFormDataUpdateBefore. Then it handles businessObjectInfo.CurrentForm separately. An
        /// exception in the first stage is only shown on the status bar and registered, and the
        /// second stage still runs.
        /// </summary>
        [Log("extreeme")]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm;

            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                // Ends the freeze started in OnFormDataUpdateBefore.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                // Only a successful update switches the form to OK mode and writes "8" into the
                // "Load" user data source. A failed update skips both but still re-applies the
                // control states.
                if (businessObjectInfo.ActionSuccess)
                {
                    oForm.Mode = BoFormMode.fm_OK_MODE;

                    var dataSources = oForm.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    UserDataSource loadDs;
                    // Item throws when "Load" is missing, so the catch creates it as a short
                    // number of size 5. The first successful update on a form adds it, and later
                    // updates reuse it.
                    try { loadDs = userDataSources.Item("Load"); }
                    catch { loadDs = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5); }
                    loadDs.Value = "8";
                    Memory.ReleaseComObject(loadDs);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                }
                TestProtocolForm.SetControlsEnabled(oForm);

            }
            finally
            {
                oForm.Freeze(false);
                Memory.ReleaseComObject(oForm);
                // Setting tempForm to null after releasing it means the next update must set it
                // again in OnFormDataUpdateBefore.
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }


        /// <summary>
        /// If CanDelete returns false, the delete is cancelled with the "DataCannotBeDeleted"
        /// message. Otherwise the ten user data sources are cleared and the control states are
        /// re-applied before the delete goes on. An exception in loading, in CanDelete or in a data
        /// source lookup cancels the delete with "DeleteError".
        /// </summary>
        [Log("extreeme")]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm;

            oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                ITestProtocol udo = UdoFactoryClass.CreateDocument("", ObjectTypes.udoTestProtocol);
                ((UIUDOBean)udo).LoadFromForm(oForm, true);
                if (!udo.CanDelete())
                {
                    this.SetBubbleEvent(false,
                        Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    var dataSources = oForm.DataSources;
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

                    // The empty catch keeps a failure in clearing the sources from cancelling a
                    // delete that CanDelete has already allowed.
                    try
                    {
                        TestProtocolForm.SetControlsEnabled(oForm);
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
                        // These releases sit in the inner finally because the sources exist only
                        // in this branch. The outer finally releases only the form.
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
            catch (Exception ex)
            {
                SetBubbleEvent(false,
                    Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
                Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// As an after-load handler, it reports errors on the status bar and registers them, but
        /// never cancels the event. The object is read from the form, then LoadToFormAfterLoad
        /// writes derived values back before the mode and combo boxes are set.
        /// </summary>
        [Log("extreeme")]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm;
            ITestProtocol udo;

            oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                udo = UdoFactoryClass.CreateDocument("", ObjectTypes.udoTestProtocol);

                ((UIUDOBean)udo).LoadFromForm(oForm, true);
                ((UIUDOBean)udo).LoadToFormAfterLoad(oForm);

                // View mode is kept as it is; any other mode, such as a form left in update mode,
                // is set to OK.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    oForm.Mode = BoFormMode.fm_OK_MODE;
                }

                // The operation combo is filled from both the item code and the revision code,
                // while the refers-to combo uses only the item code.
                QualityControlTools.SetOperationComboBox(oForm, "trsOprCmb", udo.U_ItemCode, udo.U_RevCode);
                QualityControlTools.SetRefersToComboBox(oForm, "frqRefTCmb", udo.U_ItemCode, false);
                TestProtocolForm.SetControlsEnabled(oForm);
                // Runs after SetControlsEnabled, so any control settings it makes from the loaded
                // object are applied last.
                FormTools.SetControlsOnQCTestProtocolForm(oForm, udo);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
                Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// Only the exact, case-sensitive form type "DORBEFEN_TestPrcl" is accepted, so events from
        /// any other form are passed over.
        /// </summary>
        [Log("extreeme")]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrcl";
        }
    }
}
