/*
 * Checks and refreshes operation input/output property forms in the SAP Business One UI during
 * add, update, delete and load data events. Each active handler creates a new
 * IOperationInOutProperty document through the UDO factory, fills it from the form with
 * LoadFromForm, and then asks it to check the data or write it back. No state is kept between
 * events. The before-event handlers turn the document's answer into the bubble-event flag, so a
 * false answer stops the operation. The load-after handler also sets the form mode and whether the
 * operation code box can be edited, and HandleEvent limits all of this to one form type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Custom;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OIOP_CODE")]
    class OperationIOPropertyDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        #region Constructor
        public OperationIOPropertyDataEventHandler():base()
        {
        }
        #endregion

        #region Form Events

        #region AddEvents

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            IOperationInOutProperty oop;

            try
            {
                form = businessObjectInfo.CurrentForm;
                // The as-cast gives null if the factory returns another type; LoadFromForm then
                // throws a NullReferenceException, which the outer catch rethrows.
                oop = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.AssemblyResult_oop) as IOperationInOutProperty;
                oop.LoadFromForm(form);
                
                try
                {
                    // The bubble flag takes the result of LoadToFormBeforeAdd directly, so a false
                    // result cancels the add with no status bar message.
                    this.SetBubbleEvent(oop.LoadToFormBeforeAdd(form));
                }
                catch(System.Exception ex)
                {
                    // An exception from the check writes a translated error to the status bar and
                    // blocks the add.
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    this.SetBubbleEvent(false);
                }



            }
            catch (System.Exception ex)
            {
                
                // Errors from creating or loading the document are rethrown unchanged, so they
                // reach the caller instead of the status bar.
                throw;
            }

        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
               
            }
            catch (System.Exception ex)
            {
               
                throw;
            }

        }
        #endregion AddEvents

        #region UpdateEvents


        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            IOperationInOutProperty oop;
            try
            {
                form = businessObjectInfo.CurrentForm;
                oop = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.AssemblyResult_oop) as IOperationInOutProperty;
                // The document must be loaded from the form before LoadToFormBeforeUpdate runs,
                // because that check works on the loaded values.
                oop.LoadFromForm(form);
                try
                {
                    // As with add, a false result from LoadToFormBeforeUpdate or an exception
                    // cancels the update.
                    this.SetBubbleEvent(oop.LoadToFormBeforeUpdate(form));
                }
                catch (System.Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    this.SetBubbleEvent(false);
                }
               
            }
            catch (System.Exception ex)
            {

                throw;
            }

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (System.Exception ex)
            {

                throw;
            }


        }

        #endregion UpdateEvents

        #region DeleteEvents
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            IOperationInOutProperty oop;
            try
            {
                // The form comes from the application's active form rather than from
                // businessObjectInfo.CurrentForm, so the data is read from whichever form is
                // active when the delete fires.
                form = ConnectionHolder.Application.Forms.ActiveForm;

                oop = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.AssemblyResult_oop);
                try
                {
                    // Freezing stops redraws while the document reads the form, and the finally
                    // block unfreezes it even when loading or CanDelete throws.
                    form.Freeze(true);
                    oop.LoadFromForm(form);
                    // When CanDelete returns false, the delete is cancelled with the document's
                    // ErrorDescription as the message; when it returns true, the bubble flag is
                    // left untouched.
                    if (!oop.CanDelete())
                        this.SetBubbleEvent(false, oop.ErrorDescription);
                }
                catch (System.Exception ex)
                {
                    // Here an exception cancels the delete with its own message instead of writing
                    // to the status bar.
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }

            }
            catch (System.Exception ex)
            {
                throw;

            }

        }

        #endregion DeleteEvents

        #region FormLoadEvents

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            IOperationInOutProperty oop;
            try
            {
                form = businessObjectInfo.CurrentForm;
                oop = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.AssemblyResult_oop) as IOperationInOutProperty;
                oop.LoadFromForm(form);
                // The document is read from the form and then written back, so the form shows the
                // values as the document prepares them.
                oop.LoadToForm(form);
                // View mode is left as it is; any other mode is forced to OK so the newly loaded
                // record counts as unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    // The operation code box stays editable only while the record can be deleted,
                    // so a record that cannot be deleted has its code locked.
                    if (oop.CanDelete())
                        form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                    else
                        form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                }
            }
            catch (System.Exception ex)
            {
                // Errors from loading or from setting attributes are rethrown to the caller.
                throw;
            }

        }
        #endregion

        #endregion Form Events

        #region Override Methods
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only data events from forms of type DORBEFEN_OIOP_CODE reach this handler; events from
            // every other form type are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
        }
        #endregion Override Methods;


        
    }
}
