/*
 * Handles SAP Business One data events (add, update, delete and load) for the test property form.
 * For each event it creates a test property document through the factory, fills it from the form
 * with LoadFromForm, and lets it check or change the form before or after the operation. A failed
 * check or an exception cancels the pending operation through SetBubbleEvent with a translated
 * message. Each handler freezes the form while it works. Update-before and update-after must run
 * as a pair because they share the form and document between calls.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events.Modal;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ResourceManagement;
using CylaLia.Core.UI.ComboBox;
using CylaLia.Core.Exceptions;
using CylaLia.Core.MessageHandling;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Grid.Tools;
using CylaLia.ProcessForce.API.Core.Controllers;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.Core;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Menus;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.Items;
using CylaLia.Core.Application;
using CylaLia.Core.DI.Documents;
using CylaLia.ProcessForce.API.Core.Factory;
using System.Windows.Forms;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.Core.UI.Events.Untyped;
using CylaLia.Core.UI.Events.Avaiable;
using CylaLia.Core.UI.Events.Handled;
using CylaLia.ProcessForce.API.Core.UDOTYPES;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI.Grid;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
using CylaLia.ProcessForce.API.Core.Sys.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    [EnableEvent("DORBEFEN_TestPrp")]
    partial class TestPropertyDataEventHandler : ApplicationDataEvent
    {
        public TestPropertyDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before a new record is saved. If LoadToFormBeforeAdd returns false, the add is
        /// cancelled and the document's ErrorDescription is shown in the translated message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                ITestProperty tempUdo = (ITestProperty)UdoFactoryClass.CreateDocument("", ObjectTypes.ProcessForce_TestProperty);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(tempForm))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)tempUdo).ErrorDescription));
                }
            }
            catch (Exception e)
            {
                // An exception also cancels the add, and the error is registered with the
                // exception handler as well as shown to the user.
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Runs on every path, including a cancelled add, so the form is never left frozen
                // and its COM reference is always released.
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Runs after a successful add and resets four user data sources on the form to empty
        /// strings. They are cleared with ValueEx, so the form keeps no leftover values from the
        /// record just added.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            SAPbouiCOM.DataSource dbMain = tempForm.DataSources;
            SAPbouiCOM.UserDataSources UDSs = dbMain.UserDataSources;
            // These lookups come before the freeze, so the form is frozen only for the four writes
            // below.
            SAPbouiCOM.UserDataSource USCode = UDSs.Item("TsGrCodDs");
            SAPbouiCOM.UserDataSource USName = UDSs.Item("TsGrNamDs");
            SAPbouiCOM.UserDataSource USRemarks = UDSs.Item("TsGrRmkDs");
            SAPbouiCOM.UserDataSource USForUse = UDSs.Item("TsPrUseDs");


            try
            {
                tempForm.Freeze(true);

                USCode.ValueEx = "";
                USName.ValueEx = "";
                USRemarks.ValueEx = "";
                USForUse.ValueEx = "";
            }
            finally
            {
                tempForm.Freeze(false);

                // Releases the COM objects in reverse order of acquisition, innermost data source
                // first and the form last.
                Memory.ReleaseComObject(USForUse);
                Memory.ReleaseComObject(USRemarks);
                Memory.ReleaseComObject(USName);
                Memory.ReleaseComObject(USCode);
                Memory.ReleaseComObject(UDSs);
                Memory.ReleaseComObject(dbMain);
                Memory.ReleaseComObject(tempForm);
            }

        }

        /// <summary>
        /// If LoadToFormBeforeUpdate vetoes the update, update-after will not run for it, so the
        /// form is unfrozen here instead. The form is not released in either case.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Update-before and update-after share tempForm and tempUdo as fields of this
                // partial class. Both are set here, and update-after reads them. When the update goes
                // ahead, the form stays frozen until update-after unfreezes it, so the form is not
                // released here.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = (ITestProperty)UdoFactoryClass.CreateDocument("", ObjectTypes.ProcessForce_TestProperty);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
                    tempForm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
                // The null check skips the unfreeze when no form has been assigned to the field.
                if (tempForm != null)
                    tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Writes the document prepared in update-before back to the form, then ends the freeze
        /// that update-before started. A failure is only shown on the status bar and registered,
        /// because the update has already been committed and cannot be cancelled here.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                // Unfreezes on the error path too, so a failed LoadToForm does not leave the form
                // frozen.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Before a delete, the document decides through CanDelete. If it refuses, the delete is
        /// cancelled with a message that takes no parameters. If it allows the delete, the same
        /// four user data sources cleared after an add are reset to empty strings.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                ITestProperty tempUdo = (ITestProperty)UdoFactoryClass.CreateDocument("", ObjectTypes.ProcessForce_TestProperty);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);

                if (!((IUDOBean)tempUdo).CanDelete())
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                else
                {
                    SAPbouiCOM.DataSource dbMain = tempForm.DataSources;
                    SAPbouiCOM.UserDataSources UDSs = dbMain.UserDataSources;
                    SAPbouiCOM.UserDataSource USCode = UDSs.Item("TsGrCodDs");
                    SAPbouiCOM.UserDataSource USName = UDSs.Item("TsGrNamDs");
                    SAPbouiCOM.UserDataSource USRemarks = UDSs.Item("TsGrRmkDs");
                    SAPbouiCOM.UserDataSource USForUse = UDSs.Item("TsPrUseDs");

                    // This inner finally releases only the data source objects. The outer finally
                    // unfreezes and releases the form.
                    try
                    {
                        USCode.ValueEx = "";
                        USName.ValueEx = "";
                        USRemarks.ValueEx = "";
                        USForUse.ValueEx = "";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(USForUse);
                        Memory.ReleaseComObject(USRemarks);
                        Memory.ReleaseComObject(USName);
                        Memory.ReleaseComObject(USCode);
                        Memory.ReleaseComObject(UDSs);
                        Memory.ReleaseComObject(dbMain);
                    }
                }
            }
            catch (Exception e)
            {
                // An exception from any step, including CanDelete, cancels the delete.
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// After a record is loaded into the form, the document reads the form and then applies its
        /// own post-load changes through LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                ITestProperty tempUdo = (ITestProperty)UdoFactoryClass.CreateDocument("", ObjectTypes.ProcessForce_TestProperty);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                ((UIUDOBean)tempUdo).LoadToFormAfterLoad(tempForm);

                // Any mode other than view mode is set to OK mode, so the form does not show the
                // loaded record as changed. A form in view mode keeps that mode.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;

            }
            catch (Exception e)
            {

                // Load errors are only displayed and registered. Nothing is cancelled, because the
                // load has already happened.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This handler acts only on forms of type DORBEFEN_TestPrp.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrp";
        }
    }
}
