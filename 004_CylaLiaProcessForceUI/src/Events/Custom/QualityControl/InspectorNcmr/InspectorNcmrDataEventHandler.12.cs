/*
 * Handles data events of the inspector NCMR form, which HandleEvent recognises by form type
 * DORBEFEN_InsNcmr. Before add, update and delete, each handler creates a new document through
 * UdoFactoryClass and fills it from the form with LoadFromForm. The document then validates or
 * decides whether the action may go ahead. A failed check or an exception is passed to
 * SetBubbleEvent(false, ...) with a translated message. After an add, and before an allowed
 * delete, seven user data sources are cleared. Update is split across two calls:
 * OnFormDataUpdateBefore stores the form and document in the tempForm and tempUdo fields, and
 * OnFormDataUpdateAfter reads them back, so the Before call must run first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorNcmr;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorNcmr
{
    [EnableEvent("DORBEFEN_InsNcmr")]
    partial class InspectorNcmrDataEventHandler : ApplicationDataEvent
    {
        public InspectorNcmrDataEventHandler()
        {
        }

        #region OnFormDataAddBefore
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Declared outside the inner try so that its finally block can unfreeze and release
            // the form. If reading CurrentForm throws, the outer catch rethrows and nothing is
            // released.
            Form tempForm = null;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                try
                {
                    // Freezing stops the screen from redrawing while the document reads and writes
                    // form values. The inner finally block unfreezes the form on every path.
                    tempForm.Freeze(true);

                    // The factory gets an empty first argument and the object type. The `as` casts
                    // below yield null if the result is not a UIUDOBean, and the
                    // NullReferenceException that follows lands in the catch.
                    IInspectorNcmr tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorNcmr);

                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                    // LoadFromForm copies the form into the document. LoadToFormBeforeAdd returns
                    // false when the add must not go ahead, and the document's ErrorDescription
                    // becomes the argument of the translated message.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    {
                        //SetBubbleEvent - prevents wrong reloading
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are shown through SetBubbleEvent and logged through
                    // RegisterError, but not rethrown. The outer catch therefore only sees
                    // failures from reading CurrentForm or from the finally block.
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempForm.Freeze(false);
                    // Releases the COM wrapper of the form taken from businessObjectInfo, after
                    // Freeze(false), since the form is not used once released.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                // Rethrows unchanged, keeping the original stack trace.
                throw;
            }
        }
        #endregion

        #region OnFormDataAddAfter
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = null;
            DataSource dataSource = null;
            UserDataSources uds = null;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                // DataSources and UserDataSources are held in locals so the finally block can
                // release them in reverse order of acquisition.
                dataSource = tempForm.DataSources;
                uds = dataSource.UserDataSources;
                try
                {
                    // Sets each of seven user data sources to an empty string through ValueEx. If
                    // Item throws for a name, the remaining ones are skipped.
                    uds.Item("InEmpFrDs").ValueEx = "";
                    uds.Item("InEmpScDs").ValueEx = "";
                    uds.Item("InEmpLsDs").ValueEx = "";
                    uds.Item("InGrCodDs").ValueEx = "";
                    uds.Item("InGrNamDs").ValueEx = "";
                    uds.Item("InGrRmkDs").ValueEx = "";
                    uds.Item("InWhsCdDs").ValueEx = "";
                }
                catch (Exception ex)
                {
                    // The add has already happened here, so the error is only shown on the status
                    // bar and logged, with no bubble event to cancel.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion

        #region OnFormDataUpdateBefore
        /// <summary>
        /// Unlike the other handlers, this one assigns the tempForm and tempUdo fields instead of
        /// locals, and it neither freezes nor releases the form, because OnFormDataUpdateAfter
        /// reuses both.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorNcmr);

                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // Follows the same pattern as the add path: a false result from
                // LoadToFormBeforeUpdate leads to SetBubbleEvent(false, ...) with the document's
                // ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    //SetBubbleEvent - prevents wrong reloading
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        #endregion

        #region OnFormDataUpdateAfter
        /// <summary>
        /// Writes the stored document back into the stored form with LoadToForm, then unfreezes the
        /// form on both the success path and the error path.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        #endregion

        #region OnFormDataDeleteBefore
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // uds and dataSource are only acquired on the branch where deletion is allowed.
            Form tempForm = null;
            DataSource dataSource = null;
            UserDataSources uds = null;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    IInspectorNcmr udo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorNcmr);
                    (udo as UIUDOBean).LoadFromForm(tempForm, true);

                    // CanDelete on the document filled from the form decides the outcome. False
                    // refuses the delete with a translated message that takes no argument.
                    if (!udo.CanDelete())
                    {
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                    else
                    {
                        dataSource = tempForm.DataSources;
                        uds = dataSource.UserDataSources;
                        try
                        {
                            // Clears the same seven user data sources as OnFormDataAddAfter. Any
                            // exception here is swallowed by the empty catch, so a clearing
                            // failure does not cancel the delete.
                            uds.Item("InEmpFrDs").ValueEx = "";
                            uds.Item("InEmpScDs").ValueEx = "";
                            uds.Item("InEmpLsDs").ValueEx = "";
                            uds.Item("InGrCodDs").ValueEx = "";
                            uds.Item("InGrNamDs").ValueEx = "";
                            uds.Item("InGrRmkDs").ValueEx = "";
                            uds.Item("InWhsCdDs").ValueEx = "";
                        }
                        catch
                        {
                        }
                        finally
                        {
                            // tempForm is not released here; the outer finally block releases it
                            // after unfreezing.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                        }
                    }
                }
                catch (Exception ex)
                {
                    //SetBubbleEvent - prevents wrong reloading
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion

        #region OnFormDataLoadAfter
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = null;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    // The document reads the freshly loaded form, then writes back to it through
                    // LoadToFormAfterLoad, all while the form is frozen.
                    IInspectorNcmr tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorNcmr);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                    (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);
                    // A form in view mode keeps that mode; any other mode, for example update
                    // mode, becomes OK mode after loading.
                    if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        tempForm.Mode = BoFormMode.fm_OK_MODE;
                    }

                }
                catch (Exception ex)
                {
                    // Load errors are only shown and logged; nothing is cancelled.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion

        #region HandleEvent
        /// <summary>
        /// The comparison uses C# string equality, which is ordinal and case-sensitive, so
        /// "dorbefen_insncmr" would return false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type DORBEFEN_InsNcmr reach the handlers above; every
                // other form type returns false.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_InsNcmr";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion
    }
}
