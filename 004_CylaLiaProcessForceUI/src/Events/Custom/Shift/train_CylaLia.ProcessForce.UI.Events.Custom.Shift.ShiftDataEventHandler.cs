/*
 * Handles business-object data events for forms of type "DORBEFEN_Shift". HandleEvent filters
 * events by that form type. The add, update and load handlers each build a new IShift through
 * UdoFactoryClass and fill it from the current form with LoadFromForm before handing control to
 * it. Before add and update, the shift's answer decides whether the operation goes ahead. After
 * load, the shift writes back to the form. No state is kept between events.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Shift;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Shift
{
    [EnableEvent("DORBEFEN_Shift")]
    internal class ShiftDataEventHandler : ApplicationDataEvent
    {
        #region Constructors

        public ShiftDataEventHandler()
        {
        }

        #endregion

        #region Methods

        /// <summary >
        /// Do Before the form is added to the SAP.
        /// </summary >
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form _form;
            IShift _shift;
            try
            {
                _form = businessObjectInfo.CurrentForm;
                // A fresh shift is built for every event, so nothing read from an earlier form can
                // leak into this check.
                _shift = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Shift) as IShift;
                _shift.LoadFromForm(_form);
                try 
                {
                    // The value returned by LoadToFormBeforeAdd becomes the bubble flag, so a
                    // false result cancels the add; if it throws, the add is cancelled as well and
                    // the status bar reports the error.
                    SetBubbleEvent(_shift.LoadToFormBeforeAdd(_form));
                }
                catch (Exception exc)
                {
                    SetBubbleEvent(false);
                    // The message is the translated "DORBEFEN_AddError" text, then ": ", then the
                    // exception message, shown briefly as an error.
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), exc.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception)
            {
                // Failures while reading the form, creating the shift or running LoadFromForm are
                // not caught by the inner handler. They propagate unchanged, and no bubble flag is
                // set.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Nothing is done after an add.
                return;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form _form;
            IShift _shift;
            try
            {
                _form = businessObjectInfo.CurrentForm;
                _shift = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Shift) as IShift;
                _shift.LoadFromForm(_form);
                try
                {
                    // This follows the add path: a false result or an exception cancels the
                    // update.
                    SetBubbleEvent(_shift.LoadToFormBeforeUpdate(_form));
                }
                catch (Exception exc)
                {
                    SetBubbleEvent(false);
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), exc.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form _form = businessObjectInfo.CurrentForm;
                IShift _shift = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Shift) as IShift;
                _shift.LoadFromForm(_form);
                // Writing values through LoadToForm can switch the form out of OK mode.
                _shift.LoadToForm(_form);
                
                // Resetting to OK mode leaves a freshly loaded record shown as unchanged.
                _form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool _result;
            try
            {
                // This uses a case-sensitive match on the same form type named in the EnableEvent
                // attribute, so any other form type is not handled.
                _result = businessObjectInfo.FormTypeEx == "DORBEFEN_Shift";
            }
            catch (Exception)
            {
                throw;
            }
            return _result;
        }
        #endregion
    }
}
