/*
 * Runs serial template business rules around the add, update, delete and load data events of the
 * DORBEFEN_SerialTemplate form. Each handler gets a serial template object from the factory and
 * fills it from the form with LoadFromForm. It then either validates the object or writes it back
 * with LoadToForm. A failed check or a caught exception vetoes the action through
 * SetBubbleEvent(false, message). The update handlers share state: OnFormDataUpdateBefore stores
 * its object in the class-level udo, and OnFormDataUpdateAfter writes that same object back, so
 * the after handler depends on the before handler having run first on this instance.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Enumerations;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.SerialTemplate;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{

    [EnableEvent("DORBEFEN_SerialTemplate")]
    internal partial class SerialTemplateDataEventHandler : ApplicationDataEvent
    {
        public SerialTemplateDataEventHandler() : base()
        {
        }
        public override void OnFormDataAddBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The add and delete paths take the application's active form instead of
                // businessObjectInfo.CurrentForm.
                SAPbouiCOM.Form UIForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing suspends form redraw while fields are read and written, and the
                    // finally block unfreezes the form even when loading or validation throws.
                    UIForm.Freeze(true);
                    var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplateID) as ISerialTemplate;
                    (udo as UIUDOBean).LoadFromForm(UIForm);
                    // A false result from LoadToFormBeforeAdd blocks the add, with the object's
                    // ErrorDescription as the message. A true result explicitly lets the add
                    // continue.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(UIForm))
                        this.SetBubbleEvent(false, udo.ErrorDescription);
                    else
                        this.SetBubbleEvent(true);
                }
                catch (Exception Ex)
                {
                    // Any exception from the factory, loading or validation blocks the add and
                    // reports the exception text, so it does not reach the outer catch.
                    this.SetBubbleEvent(false, Ex.Message);
                }
                finally
                {
                    UIForm.Freeze(false);
                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form UIForm = businessObjectInfo.CurrentForm;
                try
                {
                    UIForm.Freeze(true);
                    // This assigns the class-level udo rather than a local variable, so
                    // OnFormDataUpdateAfter can reuse this exact object once the update has gone
                    // through.
                    udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplateID) as ISerialTemplate;
                    (udo as UIUDOBean).LoadFromForm(UIForm);
                    // The update is blocked with ErrorDescription as the message when
                    // LoadToFormBeforeUpdate returns false.
                    if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(UIForm))
                        this.SetBubbleEvent(false, udo.ErrorDescription);
                    else
                        this.SetBubbleEvent(true);
                }
                catch (Exception Ex)
                {
                    this.SetBubbleEvent(false, Ex.Message);
                }
                finally
                {
                    UIForm.Freeze(false);
                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                SAPbouiCOM.Form UIForm = businessObjectInfo.CurrentForm;
                try
                {
                    // No new object is created here. The object built in OnFormDataUpdateBefore is
                    // written back to the form.
                    UIForm.Freeze(true);
                    (udo as UIUDOBean).LoadToForm(UIForm);
                    try
                    {
                        // Item throws when no user data source named Load exists yet. The catch
                        // then adds it as a short number of length 5 and sets it to "1", so either
                        // way Load ends up as "1".
                        UIForm.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        UIForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        UIForm.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
                finally
                {
                    UIForm.Freeze(false);
                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form UIForm = ConnectionHolder.Application.Forms.ActiveForm;
                // The object is created outside the inner try, so a factory exception skips that
                // try's veto and goes to the outer catch.
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplateID) as ISerialTemplate;
                try
                {
                    UIForm.Freeze(true);
                    (udo as UIUDOBean).LoadFromForm(UIForm);
                    // Only a failed CanDelete blocks the delete. On success SetBubbleEvent is not
                    // called, and the event's default bubbling stands.
                    if (!udo.CanDelete())
                        this.SetBubbleEvent(false, udo.ErrorDescription);
                }
                catch (Exception Ex)
                {
                    this.SetBubbleEvent(false, Ex.Message);
                }
                finally
                {
                    UIForm.Freeze(false);
                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form UIForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    UIForm.Freeze(true);
                    // Each loaded record is read into a new object and written straight back with
                    // LoadToForm, so the object's own form output is applied after every load.
                    var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplateID) as ISerialTemplate;
                    (udo as UIUDOBean).LoadFromForm(UIForm);
                    (udo as UIUDOBean).LoadToForm(UIForm);
                }
                catch (Exception Ex)
                {
                    this.SetBubbleEvent(false, Ex.Message);
                }
                finally
                {
                    UIForm.Freeze(false);
                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The handlers run only for events whose FormTypeEx exactly matches the form type
                // named in the EnableEvent attribute, and the comparison is ordinal and
                // case-sensitive.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_SerialTemplate");
            }
            catch (Exception Ex)
            {
                throw;
            }
        }
    }
}
