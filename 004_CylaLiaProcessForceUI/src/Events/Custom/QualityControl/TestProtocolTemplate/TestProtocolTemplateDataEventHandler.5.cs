/*
 * Handles SAP Business One form data events for the DORBEFEN_TestTempl form by building a test
 * protocol template object from the form's contents through the UDO factory. Before an add, update
 * or delete, that object checks or prepares the form, and a failure sets the bubble event to false
 * with a translated error. After a load, the object is written back to the form and used to set
 * its controls. After an add, and before a delete that is allowed, two user data sources are
 * cleared. Update-before stores the form and object in the shared fields tempForm and tempUdo,
 * which update-after reads, so the two run as a pair.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.UI.Bubble;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.Core.DB;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    [EnableEvent("DORBEFEN_TestTempl")]
    partial class TestProtocolTemplateDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public TestProtocolTemplateDataEventHandler()
            : base()
        { }

        /// <summary>
        /// Builds a fresh template object from the form and lets LoadToFormBeforeAdd prepare or
        /// check it. A false return sets the bubble event to false with the object's
        /// ErrorDescription, which stops the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while it is read and written. The finally
                // block unfreezes and releases the form even when a step throws.
                Form.Freeze(true);
                // CreateDocument is given an empty first argument and the TestProtocolTemplate
                // object type. The result is cast through object to UIUDOBean for the form-loading
                // calls.
                CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate tempUdo = (CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                ((UIUDOBean)(object)tempUdo).LoadFromForm(Form, true);
                if (!((UIUDOBean)(object)tempUdo).LoadToFormBeforeAdd(Form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)tempUdo).ErrorDescription));
            }
            catch (Exception ex)
            {
                // An exception also stops the add, putting its message into the same translated
                // text, and is then registered with the exception handler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Form.Freeze(false);
                Memory.ReleaseComObject(Form);
            }
        }

        /// <summary>
        /// After an add, clears the user data sources TemGrNmDs and TemUseDs so they start empty
        /// for the next entry. Errors while clearing are swallowed.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;
            SAPbouiCOM.DataSource ds = Form.DataSources;
            SAPbouiCOM.UserDataSources uds = ds.UserDataSources;
            // These lookups sit before the try, so an exception from them is not caught in this
            // method.
            SAPbouiCOM.UserDataSource t1 = uds.Item("TemGrNmDs");
            SAPbouiCOM.UserDataSource t2 = uds.Item("TemUseDs");
            try
            {
                Form.Freeze(true);
                t1.ValueEx = "";
                t2.ValueEx = "";
            }
            catch { }
            finally
            {
                Form.Freeze(false);
                // Releases in reverse order of acquisition, child objects before the collections
                // and the form they came from.
                Memory.ReleaseComObject(t2);
                Memory.ReleaseComObject(t1);
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(Form);
            }
        }

        /// <summary>
        /// Unlike add and delete, keeps the form and object in the shared fields instead of locals
        /// and does not release the form. OnFormDataUpdateAfter reloads that same object into that
        /// same form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                ((UIUDOBean)(object)tempUdo).LoadFromForm(tempForm, true);
                if (!((UIUDOBean)(object)tempUdo).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Works in two stages. First it writes the object saved by the before-update handler back
        /// into the saved form. Then, if the update succeeded, it puts the current form into OK
        /// mode and sets the Load user data source to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)(object)tempUdo).LoadToForm(tempForm);
                // The saved form is unfrozen on both the success and the error path. Errors here
                // are shown on the status bar rather than through the bubble event.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;
            try
            {
                Form.Freeze(true);
                // The mode and the Load value change only when the action succeeded. Otherwise the
                // form is only frozen and unfrozen.
                if (businessObjectInfo.ActionSuccess)
                {
                    Form.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        // Item throws when the Load data source does not exist yet. The catch then
                        // adds it as a short number of size 5 and sets it, so later updates find
                        // it and skip the add.
                        Form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        Form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        Form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
            }
            finally
            {
                Form.Freeze(false);
            }
        }

        /// <summary>
        /// Builds the object from the form and asks CanDelete. A false result stops the delete with
        /// a translated message. Otherwise the two user data sources are cleared before the delete
        /// goes ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;
            try
            {
                Form.Freeze(true);
                CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate tempUdo = (CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                ((UIUDOBean)(object)tempUdo).LoadFromForm(Form, true);
                if (!((IUDOBean)tempUdo).CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                else
                {
                    SAPbouiCOM.DataSource ds = Form.DataSources;
                    SAPbouiCOM.UserDataSources uds = ds.UserDataSources;
                    SAPbouiCOM.UserDataSource t1 = uds.Item("TemGrNmDs");
                    SAPbouiCOM.UserDataSource t2 = uds.Item("TemUseDs");
                    try
                    {
                        t1.ValueEx = "";
                        t2.ValueEx = "";
                    }
                    catch
                    { }
                    finally
                    {
                        // Only the data source objects are released here; the form is released by
                        // the outer finally.
                        Memory.ReleaseComObject(t2);
                        Memory.ReleaseComObject(t1);
                        Memory.ReleaseComObject(uds);
                        Memory.ReleaseComObject(ds);
                    }
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Form.Freeze(false);
                Memory.ReleaseComObject(Form);
            }
        }

        /// <summary>
        /// After a record loads, rebuilds the object from the form, writes it back through
        /// LoadToFormAfterLoad, and passes it to SetControlsOnQCTestProtocolTemplateForm to set the
        /// form's controls.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;
            try
            {
                Form.Freeze(true);
                CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate tempUdo = (CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                ((UIUDOBean)(object)tempUdo).LoadFromForm(Form, true);
                ((UIUDOBean)(object)tempUdo).LoadToFormAfterLoad(Form);
                CylaLia.ProcessForce.API.UI.Tools.FormTools.SetControlsOnQCTestProtocolTemplateForm(Form, tempUdo);
                // View mode is left as it is. Any other mode becomes OK mode, so the loaded record
                // starts with no pending changes.
                if (Form.Mode != BoFormMode.fm_VIEW_MODE)
                    Form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Load errors go to the status bar and the exception handler, and nothing is
                // cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Form.Freeze(false);
                Memory.ReleaseComObject(Form);
            }
        }


        /// <summary>
        /// Only forms of type DORBEFEN_TestTempl are handled, matching the EnableEvent attribute on
        /// the class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestTempl";
        }


    }
}
