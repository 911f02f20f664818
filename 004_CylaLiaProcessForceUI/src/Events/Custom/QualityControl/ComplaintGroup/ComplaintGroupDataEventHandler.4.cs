/*
 * Handles the data events of forms whose type is "DORBEFEN_ComplaintGrp" by copying the form's
 * contents into a complaint-group UDO bean built by UdoFactoryClass. Before an add, update or
 * delete, the bean judges the operation and the event is cancelled with a translated message when
 * it refuses. After a load, the bean writes its data back into the form. Update is split across
 * two events: the before handler stores the form and bean in tempForm and tempUdo, and the after
 * handler reuses them, so it relies on the before handler having run first for the same form.
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintGroup;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
    /// <summary>
    /// The same form type string is checked again in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_ComplaintGrp")]
    class ComplaintGroupDataEventHandler : ApplicationDataEvent
    {
        #region ApplicationDataEvent event overrides

        public ComplaintGroupDataEventHandler() : base()
        {
        }

        /// <summary>
        /// LoadToFormBeforeAdd may write values into the form before it is saved. When it returns
        /// false, SetBubbleEvent(false, ...) cancels the add and shows the bean's ErrorDescription
        /// inside the translated message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            //>> Freeze Form
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                //> Freeze form
                form.Freeze(true);

                //> Save data from form to a UDO BEAN
                var udo = (IComplaintGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OComplaintGrp);
                ((UIUDOBean)udo).LoadFromForm(form, true);

                //try to load data that should be loaded to form before Add 
                //form is freezed
                //Form mode is not changed during loading data to form
                //and must be done outside
                if (!((UIUDOBean)udo).LoadToFormBeforeAdd(form))
                {
                    //> Loading to form failed
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                    // Returning from inside try still runs finally, so the form is unfrozen and
                    // its COM reference released on every path.
                    return;
                }
            }
            catch (System.Exception Ex)
            {
                // Any exception also cancels the add, and the error is registered in addition to
                // being shown.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", Ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                return;
            }
            finally
            {
                //> Unfreeze form
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After an add, the CustCbx, SuppCbx and IntCbx items are enabled. There is no catch here,
        /// so an exception propagates after finally has unfrozen and released the form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            //>> Freeze Form
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                //> Freeze form
                form.Freeze(true);

                #region Do data formatting and set visibility
                form.Items.Item("CustCbx").Enabled = true;
                form.Items.Item("SuppCbx").Enabled = true;
                form.Items.Item("IntCbx").Enabled = true;
                #endregion
            }
            finally
            {
                //> Unfreeze form
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// The form and bean are kept in fields rather than locals so that OnFormDataUpdateAfter
        /// can reload the form from the same bean. Unlike the add and delete handlers, this one
        /// does not freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                //> Save data from form to a UDO BEAN
                tempUdo = (IComplaintGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OComplaintGrp);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);

                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    //> Loading to form failed
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    // On the cancelled paths the form reference is released here. On success it
                    // stays held in tempForm until the finally block in OnFormDataUpdateAfter
                    // releases it.
                    Memory.ReleaseComObject(tempForm);
                    return;
                }
            }
            catch (System.Exception Ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message));
                Memory.ReleaseComObject(tempForm);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                return;
            }
        }

        /// <summary>
        /// Uses tempUdo and tempForm as set by OnFormDataUpdateBefore; if that handler did not
        /// store them, the calls below have no bean or form to work on.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                //> Reload data to form
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception Ex)
            {
                tempForm.Freeze(false);
                // Failures here are shown on the status bar and not passed through SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                return;
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// The bean's CanDelete decides the outcome: false cancels the delete with a translated
        /// message, and true lets the event continue unchanged.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            //>> Freeze Form
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                //> Freeze form
                form.Freeze(true);

                //> Read data from form
                var data = (IComplaintGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OComplaintGrp);
                ((UIUDOBean)data).LoadFromForm(form, true);

                if (!data.CanDelete())
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                // This return is reached whether or not the delete was allowed; finally still
                // unfreezes and releases the form.
                return;

            }
            catch (System.Exception Ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", Ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                return;
            }
            finally
            {
                //> Unfreeze form
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// The bean is filled from the form and then LoadToFormAfterLoad writes data back.
        /// Afterwards any mode other than view becomes OK mode, so an add or update mode form is
        /// shown as OK after a load.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            //>> Freeze Form
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                //> Freeze form
                form.Freeze(true);

                //> Read data by UDO BEAN
                var data = (IComplaintGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OComplaintGrp);
                ((UIUDOBean)data).LoadFromForm(form, true);

                // load data to form form UDO
                ((UIUDOBean)data).LoadToFormAfterLoad(form);

                //> If not view load ok
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;

                return;
            }
            catch (System.Exception Ex)
            {
                // Load errors only reach the status bar; the event is not cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", Ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                return;
            }
            finally
            {
                //> Unfreeze form
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Returns true only when FormTypeEx equals the string exactly, since string == compares
        /// ordinally and case-sensitively.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintGrp");
        }
        #endregion
    }
}
