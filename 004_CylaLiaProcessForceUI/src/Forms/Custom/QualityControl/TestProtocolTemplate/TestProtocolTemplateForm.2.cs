/*
 * Prepares the test protocol template form. The form is frozen first. User fields are then bound
 * from a template document created with an empty key, and the property matrix column is set to
 * show descriptions. Last, a background thread grows the form to at least originalXmlWidth by
 * originalXmlHeight. Errors in these steps go to the status bar and the exception handler, and the
 * finally block then shows and unfreezes the form. GetScalingData gives the resizing logic the six
 * controls it handles.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestProtocolTemplate
{
    using CylaLia.Core.UI.Attributes;
    using System;
    using CylaLia.Core.UI.Forms;
    using CylaLia.ProcessForce.API;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;
    using SAPbouiCOM;

    /// <summary>
    /// Loads the template layout from the XML resource under form type DORBEFEN_60; the attribute also
    /// carries the two licence types it names.
    /// </summary>
    [LoadForm("UI/Forms/Custom/QualityControl/TestProtocolTemplate/DORBEFEN_TestProtocolTemplateForm.xml", new[] { "DORBEFEN_60" }, RequiredLicenceType.RESOURCE_PLANNING, RequiredLicenceType.WORKINSTRUCTION)]
    class TestProtocolTemplateForm : AbstractFormInitializer
    {
        public TestProtocolTemplateForm(Application application) : base(application) { }

        public override void InitializeForm(Form form)
        {
            try
            {
                Form tForm = (Form)form;

                try
                {
                    tForm.Freeze(true);

                    // The created document is cast with as, so a result that is not an
                    // ITestProtocolTemplate arrives as null. tForm is passed by ref, so the call
                    // may replace the reference used by the later steps.
                    CylaLia.ProcessForce.API.UI.Tools.UDFInitializator.InitializeUserFields(
                    ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TestProtocolTemplate) as ITestProtocolTemplate, ref tForm);

                    // This runs after the user fields are bound, while the form is still frozen.
                    InitializeComboBoxControls(tForm);

                    // InitializeForm does not wait for this thread, so the finally block below may
                    // show and unfreeze the form before the resize happens.
                    new System.Threading.Thread(delegate ()
                    {
                        try
                        {
                            // The resize starts only after a 10 ms delay and freezes the form
                            // again for its duration.
                            System.Threading.Thread.Sleep(10);
                            tForm.Freeze(true);
                            // The form never shrinks here: for a height of 300 and an
                            // originalXmlHeight of 400, h is 400, while a height of 500 stays 500.
                            // Width follows the same rule.
                            int h = tForm.Height < originalXmlHeight ? originalXmlHeight : tForm.Height;
                            int w = tForm.Width < originalXmlWidth ? originalXmlWidth : tForm.Width;
                            tForm.Resize(w, h);
                            tForm.Freeze(false);
                        }
                        catch
                        {
                        }
                    }
                                ).Start();
                }
                catch (Exception ex)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tForm.Visible = true;
                    tForm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        // Each control is named by its item ID in the form XML, and the flags passed with each ID
        // set how resizing treats it.
        public override System.Collections.Generic.List<CylaLia.Core.UI.Resizing.Control> GetScalingData()
        {
            try
            {
                return new System.Collections.Generic.List<CylaLia.Core.UI.Resizing.Control>()
                {
                    new CylaLia.Core.UI.Resizing.Control("1",false),
                    new CylaLia.Core.UI.Resizing.Control("2",false),
                    new CylaLia.Core.UI.Resizing.Control("tptPrpRct",true,true),
                    new CylaLia.Core.UI.Resizing.Control("tptPrpMtx",true,true),
                    new CylaLia.Core.UI.Resizing.Control("tptRmkLbl",false),
                    new CylaLia.Core.UI.Resizing.Control("tptRmkTbx",false)
                };
            }
            catch (Exception e)
            {
                throw;
            }
        }

        private void InitializeComboBoxControls(Form form)
        {
            // The column change applies only when the form's TypeEx equals FormTypeEx; any other
            // form is left unchanged.
            if (form.TypeEx == FormTypeEx)
            {
                (form.Items.Item("tptPrpMtx").Specific as Matrix).Columns.Item("prpExpCol").ExpandType = BoExpandType.et_DescriptionOnly;
            }
        }
        // The nested Controls, DataSources and ChooseFromLists classes are empty.
        internal class Controls
        {
            internal class Properties
            {
                internal class Columns
                {
                }
            }
        }
        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }
        internal class ChooseFromLists
        {
        }
    }

}
