/*
 * Sets up the test protocol template form. While it is frozen, the form gets user fields from a
 * newly created template document, and one matrix column is switched to description-only. A
 * background thread then enlarges the form to at least its XML size. GetScalingData lists the
 * controls the resizer handles. Errors in setup are reported, and finally always shows and
 * unfreezes the form.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using Application = SAPbouiCOM.Application;
using Resizing = CylaLia.Core.UI.Resizing;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestProtocolTemplate
{
    [LoadForm("UI/Forms/Custom/QualityControl/TestProtocolTemplate/DORBEFEN_TestProtocolTemplateForm.xml", new[]{"DORBEFEN_60"}, RequiredLicenceType.QualityControl)]
    internal class TestProtocolTemplateForm : AbstractFormInitializer
    {
        public TestProtocolTemplateForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // A template document created with an empty key and cast to ITestProtocolTemplate
                // is passed with the form by reference to the user-field initializer.
                UDFInitializator.InitializeUserFields((Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.QualityControlProtocolTemplate) as ITestProtocolTemplate), ref form);
                
                // Runs after the user-field setup and before the resize thread starts.
                InitializeComboBoxControls(form);

                // The thread sleeps 10 ms first, giving InitializeForm time to return through
                // finally before the resize.
                System.Threading.Thread formResizeThr = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                                                                                                                      {
                                                                                                                          // An exception here is caught by an empty catch, so
                                                                                                                          // a failed resize leaves the form as it is and is
                                                                                                                          // not reported.
                                                                                                                          try
                                                                                                                          {
                                                                                                                              System.Threading.Thread.Sleep(10);
                                                                                                                              form.Freeze(true);
                                                                                                                              // Each side is raised to the XML size only when
                                                                                                                              // smaller: a width of 500 with originalXmlWidth 700
                                                                                                                              // becomes 700, while 900 stays 900.
                                                                                                                              int height = (form.Height < originalXmlHeight ? originalXmlHeight : form.Height);
                                                                                                                              int width = (form.Width < originalXmlWidth ? originalXmlWidth : form.Width);
                                                                                                                              form.Resize(width, height);
                                                                                                                              form.Freeze(false);
                                                                                                                          }
                                                                                                                          catch
                                                                                                                          {
                                                                                                                          }
                                                                                                                      }));

                // The thread is started and not joined, so initialization continues at once.
                formResizeThr.Start();
 
            }
            catch (Exception ex)
            {
                // A throw before Start means the resize thread is never created.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs on both paths, so the form ends visible and its initial freeze is undone.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Returns six entries: tptPrpRct and tptPrpMtx get (true, true), while ids "1", "2",
        // tptRmkLbl and tptRmkTbx use the single false flag.
        public override List<Control> GetScalingData()
        {
            List<Control> scalingControls = new List<Resizing.Control>(1);
            scalingControls.Add(new Resizing.Control("1", false));
            scalingControls.Add(new Resizing.Control("2", false));
            scalingControls.Add(new Resizing.Control("tptPrpRct", true, true));
            scalingControls.Add(new Resizing.Control("tptPrpMtx", true, true));
            scalingControls.Add(new Resizing.Control("tptRmkLbl", false));
            scalingControls.Add(new Resizing.Control("tptRmkTbx", false));

            return scalingControls;
        }

        private void InitializeComboBoxControls(Form form)
        {
            // Only a form whose TypeEx equals FormTypeEx gets prpExpCol in tptPrpMtx set to
            // description-only.
            if (form.TypeEx == FormTypeEx)
            {
                (form.Items.Item("tptPrpMtx").Specific as Matrix).Columns.Item("prpExpCol").ExpandType = BoExpandType.et_DescriptionOnly;
            }
        }

        // Empty nesting classes with no members.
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
