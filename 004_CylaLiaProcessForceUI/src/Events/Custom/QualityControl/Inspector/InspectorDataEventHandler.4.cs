/*
 * Handles the Inspector form's data events (add, update, delete and load). Each handler builds an
 * Inspector UDO from the factory, fills it from the form with LoadFromForm, and hands control to
 * one of the UDO's form hooks. A failing before-event calls SetBubbleEvent(false, …) with a
 * translated message, which cancels the operation; after-events only show the error on the status
 * bar and log it. The update pair shares the tempForm and tempUdo fields, so
 * OnFormDataUpdateBefore must run before OnFormDataUpdateAfter for the same form. HandleEvent
 * limits every handler to forms whose type id matches exactly.
 */
using System;
using CylaLia.ProcessForce.UI.Events.Extended;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Inspector
{
    [EnableEvent("DORBEFEN_Inspector")]
    internal partial class InspectorDataEventHandler : ApplicationDataEvent
    {
        public InspectorDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Before add
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentform;
            API.Documents.QualityControl.Inspector.IInspector tempUdo;

            currentform = businessObjectInfo.CurrentForm;
            try
            {
                // The form stays frozen while the UDO reads and writes its items; the finally
                // block unfreezes it on every path.
                currentform.Freeze(true);

                // The factory is called with an empty first argument and the DLW object type, and
                // the result is cast to IInspector; the same call is repeated in each handler.
                tempUdo = ((API.Documents.QualityControl.Inspector.IInspector)UdoFactoryClass.CreateDocument(""
                                , API.Core.ObjectTypes.DLW));

                ((UIUDOBean)tempUdo).LoadFromForm(currentform, true);
                // LoadToFormBeforeAdd returns false when the UDO rejects the add; its
                // ErrorDescription becomes the parameter of the translated message.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(currentform))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((API.Core.IUDOBean)tempUdo).ErrorDescription));
                }
            }
            catch (Exception e)
            {
                // An exception also cancels the add, with the exception text in the message, and
                // is registered with the exception handler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // The form reference is released in finally, so it is released both after a cancel
                // and after success.
                currentform.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentform);
            }
        }

        /// <summary>
        /// After Add
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentform;
            SAPbouiCOM.DataSource formDataSource;
            SAPbouiCOM.UserDataSources levelDataSources;

            // Three COM objects are taken in turn (form, its DataSources, then UserDataSources);
            // all three are released in finally in reverse order.
            currentform = businessObjectInfo.CurrentForm;
            formDataSource = currentform.DataSources;
            levelDataSources = formDataSource.UserDataSources;
            try
            {
                // Sets the seven user data sources to empty strings once the record has been
                // added; Item throws if a name is not on the form, which lands in the catch below.
                levelDataSources.Item("InEmpFrDs").ValueEx = "";
                levelDataSources.Item("InEmpScDs").ValueEx = "";
                levelDataSources.Item("InEmpLsDs").ValueEx = "";
                levelDataSources.Item("InGrCodDs").ValueEx = "";
                levelDataSources.Item("InGrNamDs").ValueEx = "";
                levelDataSources.Item("InGrRmkDs").ValueEx = "";
                levelDataSources.Item("InWhsCdDs").ValueEx = "";
            }
            catch (Exception e)
            {
                // Because the add has already happened, a failure here is only shown on the status
                // bar and logged, with nothing cancelled.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(levelDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formDataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentform);
            }
        }

        /// <summary>
        /// Before update
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                // The form is kept in the tempForm field rather than a local, and is not released
                // on success, because OnFormDataUpdateAfter reads it later.
                tempForm = businessObjectInfo.CurrentForm;

                // The UDO goes into the tempUdo field for the same reason, so
                // OnFormDataUpdateAfter can call LoadToForm on the instance filled here.
                tempUdo = ((API.Documents.QualityControl.Inspector.IInspector)UdoFactoryClass.CreateDocument(""
                            , API.Core.ObjectTypes.DLW));

                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);

                // A false result cancels the update and releases tempForm. Otherwise neither
                // tempForm nor tempUdo is released here, since the after-update handler still
                // needs them.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((API.Core.IUDOBean)tempUdo).ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception e)
            {
                // On an exception the update is cancelled and tempForm is released and set to
                // null; the null check covers an exception thrown before tempForm was assigned.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                if (tempForm != null)
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        /// <summary>
        /// After update
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Reuses the tempUdo and tempForm set by OnFormDataUpdateBefore to write the UDO's
            // values back to the form once the update is saved.
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);

                // Freeze(false) is called on both the success and the error path, so the form ends
                // unfrozen whichever way the call returns.
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Releasing and nulling tempForm here completes the before/after pair; the next
                // update starts again from OnFormDataUpdateBefore.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Before delete
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentform;

            currentform = businessObjectInfo.CurrentForm;
            try
            {
                // Frozen while the UDO is built and the user data sources are cleared; the outer
                // finally unfreezes and releases the form.
                currentform.Freeze(true);

                API.Documents.QualityControl.Inspector.IInspector tempUdo = ((API.Documents.QualityControl.Inspector.IInspector)UdoFactoryClass.CreateDocument(""
                                    , API.Core.ObjectTypes.DLW));

                ((UIUDOBean)tempUdo).LoadFromForm(currentform, true);
                // CanDelete returning false cancels the delete with a fixed translated message
                // that carries no error detail from the UDO.
                if (!((API.Core.IUDOBean)tempUdo).CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // When deletion is allowed, the same seven user data sources that are reset
                    // after an add are set to empty strings here.
                    SAPbouiCOM.DataSource formDataSource = currentform.DataSources;

                    SAPbouiCOM.UserDataSources levelDataSources = formDataSource.UserDataSources;
                    // Any exception while clearing is swallowed by the empty catch and does not
                    // cancel the delete; the inner finally still releases both data-source
                    // objects.
                    try
                    {
                        {
                            levelDataSources.Item("InEmpFrDs").ValueEx = "";
                            levelDataSources.Item("InEmpScDs").ValueEx = "";
                            levelDataSources.Item("InEmpLsDs").ValueEx = "";
                            levelDataSources.Item("InGrCodDs").ValueEx = "";
                            levelDataSources.Item("InGrNamDs").ValueEx = "";
                            levelDataSources.Item("InGrRmkDs").ValueEx = "";
                            levelDataSources.Item("InWhsCdDs").ValueEx = "";
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(levelDataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formDataSource);
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from building or checking the UDO cancel the delete with the
                // exception text and are logged.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                currentform.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentform);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentform;

            currentform = businessObjectInfo.CurrentForm;
            try
            {
                currentform.Freeze(true);


                // Runs after a record is loaded: the UDO reads the form, then LoadToFormAfterLoad
                // writes its derived values back into the same form.
                API.Documents.QualityControl.Inspector.IInspector tempUdo = ((API.Documents.QualityControl.Inspector.IInspector)UdoFactoryClass.CreateDocument(""
                                    , API.Core.ObjectTypes.DLW));

                ((UIUDOBean)tempUdo).LoadFromForm(currentform, true);
                ((UIUDOBean)tempUdo).LoadToFormAfterLoad(currentform);

                // Writing values into the form can change its mode; forcing OK mode marks the
                // loaded record as unchanged, while a form in view mode is left as it is.
                if (currentform.Mode != BoFormMode.fm_VIEW_MODE)
                    currentform.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                // Load errors cannot cancel anything, so they are only shown on the status bar and
                // logged.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                currentform.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentform);
            }
        }

        /// <summary>
        /// Although the class is registered for "DORBEFEN_Inspector", events are handled only when the
        /// form type matches that same id.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive, so a form whose type id differs only in
            // case is not handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Inspector";
        }
    }
}
