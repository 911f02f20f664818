/*
 * Handles the SAP Business One data events for forms whose FormTypeEx is "DORBEFEN_Inspector" and
 * hands the checks and form filling to an IInspector document built by UdoFactoryClass. Each
 * handler builds a new document from the form's current contents with LoadFromForm and then asks
 * it to check or refill the form. When a before-handler fails, it cancels the event with
 * SetBubbleEvent(false, ...) and a translated message, while an after-handler only shows a status
 * bar error. Update shares its form and document between its before and after handlers through two
 * instance fields, so those calls must come in pairs. Every handler releases the COM form it
 * fetched.
 */
using SAPbouiCOM;

using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Inspector;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.Core.DI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Inspector
{
    [EnableEvent("DORBEFEN_Inspector")]
    class InspectorDataEventHandler : ApplicationDataEvent
    {
        public InspectorDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before a new record is saved. If LoadToFormBeforeAdd returns false or anything
        /// throws, the add is cancelled, and the finally block unfreezes and releases the form on
        /// every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redrawing while the document reads and writes fields, and finally
                // undoes it even when the add is cancelled.
                form.Freeze(true);

                // A new document is created on each call, so this handler keeps no state between
                // events.
                IInspector udo = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControl_Inspector);

                udo.LoadFromForm(form, true);

                // When the document rejects the data, its ErrorDescription is placed into the
                // translated add-error message shown to the user.
                if (!udo.LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false,
                        Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",
                            udo.ErrorDescription));
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",
                    ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            { form.Freeze(false); Memory.ReleaseComObject(form); }
        }

        /// <summary>
        /// After a successful add, this blanks seven user data sources so their values do not stay
        /// on the form for the next record.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;

            form = businessObjectInfo.CurrentForm;
            SAPbouiCOM.DataSource source = form.DataSources;
            SAPbouiCOM.UserDataSources userDataSource = source.UserDataSources;
            // The add has already happened, so an exception here cannot cancel anything; it is
            // only shown on the status bar and logged.
            try
            {
                userDataSource.Item("InEmpFrDs").ValueEx = "";
                userDataSource.Item("InEmpScDs").ValueEx = "";
                userDataSource.Item("InEmpLsDs").ValueEx = "";
                userDataSource.Item("InGrCodDs").ValueEx = "";
                userDataSource.Item("InGrNamDs").ValueEx = "";
                userDataSource.Item("InGrRmkDs").ValueEx = "";
                userDataSource.Item("InWhsCdDs").ValueEx = "";
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The child COM objects are released before the form they were obtained from.
                Memory.ReleaseComObject(userDataSource);
                Memory.ReleaseComObject(source);
                Memory.ReleaseComObject(form);
            }
        }

        Form tempForm;
        /// <summary>
        /// These fields carry the form and the object from OnFormDataUpdateBefore to
        /// OnFormDataUpdateAfter, so the after-handler depends on the before-handler having run
        /// first for the same update. The form is released in the before-handler only when the update
        /// is cancelled, because the after-handler still uses it.
        /// </summary>
        IInspector tempUdo;
        /// <summary>
        /// Unlike the other before-handlers, this one neither freezes the form nor releases it on
        /// success, because OnFormDataUpdateAfter reuses both fields.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControl_Inspector);

                tempUdo.LoadFromForm(tempForm, true);

                // On rejection the field is also set to null, so the catch block's null check
                // cannot release the same form a second time.
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false,
                        Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError",
                            tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false,
                    Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError",
                        ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // The release is skipped when the rejection branch has already released and
                // cleared the form.
                if (tempForm != null)
                {
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        /// <summary>
        /// Works on the form and document left by OnFormDataUpdateBefore, not on
        /// businessObjectInfo. LoadToForm writes the document back into the form while the form is
        /// frozen.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm.Freeze(true);
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                // The unfreeze is repeated because an exception from LoadToForm skips the one in
                // the try block.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Ends the ownership taken in the before-handler. tempUdo stays set until the next
                // update replaces it.
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Asks the document whether the record may be removed. If not, the delete is cancelled
        /// with a translated message that carries no error detail.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInspector udo = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControl_Inspector);
                udo.LoadFromForm(form, true);

                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // When deletion is allowed, the same seven user data sources that are cleared
                    // after an add are cleared here.
                    SAPbouiCOM.DataSource source = form.DataSources;
                    SAPbouiCOM.UserDataSources userDataSource = source.UserDataSources;
                    // Failures while clearing are swallowed so they cannot cancel a permitted
                    // delete, and the inner finally still releases both child objects.
                    try
                    {
                        userDataSource.Item("InEmpFrDs").ValueEx = "";
                        userDataSource.Item("InEmpScDs").ValueEx = "";
                        userDataSource.Item("InEmpLsDs").ValueEx = "";
                        userDataSource.Item("InGrCodDs").ValueEx = "";
                        userDataSource.Item("InGrNamDs").ValueEx = "";
                        userDataSource.Item("InGrRmkDs").ValueEx = "";
                        userDataSource.Item("InWhsCdDs").ValueEx = "";
                    }
                    catch { }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSource);
                        Memory.ReleaseComObject(source);
                    }
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false,
                    Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError",
                    ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Only the form is released here, because source and userDataSource were already
                // released in the inner finally.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record has been loaded into the form, the document reads it back and
        /// LoadToFormAfterLoad adjusts the form to match.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IInspector udo = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControl_Inspector);
                udo.LoadFromForm(form, true);

                udo.LoadToFormAfterLoad(form);

                // A form in any mode other than view, for example add or update, is switched to OK
                // mode so the loaded record does not count as edited; view mode stays as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError",
                    ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Returns true only when FormTypeEx equals the same string used in the EnableEvent
        /// attribute, so events from every other form get false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_Inspector");
        }
    }
}
