/*
 * Sets up the test protocol template form while it is frozen. It binds user-defined fields from a
 * newly created template document and makes the properties matrix's expand column show
 * descriptions only. It stores a MatrixColumns index for that matrix under this form's UniqueID,
 * so other code can look it up per form instance. Finally it starts a background thread that later
 * grows the form to at least originalXmlWidth by originalXmlHeight. GetScalingData lists the six
 * items that take part in resizing. Errors are shown and logged, and the form is always made
 * visible and unfrozen.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Settings;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Forms;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.ChooseFromLists;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Forms.Controls;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.Exceptions;
using Microsoft.Win32;
using CylaLia.ProcessForce.API.UI.Tools.FormTools;
using System.Threading;
using CylaLia.ProcessForce.API.Utils.Extensions;
using CylaLia.ProcessForce.API.UI.Controls;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestProtocolTemplate
{
	[LoadForm("DORBEFEN_TestTempl", "UI/Forms/Custom/QualityControl/TestProtocolTemplate/DORBEFEN_TestProtocolTemplateForm.xml",
        new string[] { "DORBEFEN_60" }, RequiredLicenceType.QC, RequiredLicenceType.PF)]
    class TestProtocolTemplateForm : AbstractFormInitializer
    {
       public TestProtocolTemplateForm(SAPbouiCOM.Application application) : base(application)
        {
        }
        
        public override void InitializeForm(Form form)
        {
            // Declared outside try so that the finally block and the resize thread's lambda can
            // both use it.
            var localForm = form;
            try
            {
                localForm.Freeze(true);

                // The form is passed by ref, so every later step works on whatever localForm holds
                // after this call.
                UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oTestProtocolTemplate) as CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate, ref localForm);
                // Runs after the UDF setup and relies on the TypeEx check inside to skip other
                // form types.
                InitializeComboBoxControls(localForm);
                var matrixColumns = new MatrixColumns(localForm.Items.Item("tptPrpMtx").Specific as SAPbouiCOM.Matrix);
                // The key combines the form's UniqueID with a fixed name, so two open template
                // forms keep separate column indexes.
                FormDataHolder.SetResource(localForm.UniqueID, "testPropertiesColumnIndexes", matrixColumns);
                // The thread waits 10 ms before it touches the form, giving the caller time to
                // reach its finally block first. This is timing only, not a guarantee.
                new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(10);
                        localForm.Freeze(true);
                        // Each side takes the larger of its current size and the original size.
                        // For example, height 300 against originalXmlHeight 450 gives 450, and
                        // width 800 against originalXmlWidth 600 stays 800.
                        var z = localForm.Height < originalXmlHeight ? originalXmlHeight : localForm.Height;
                        var w = localForm.Width < originalXmlWidth ? originalXmlWidth : localForm.Width;
                        localForm.Resize(w, z);
                        localForm.Freeze(false);
                    }
                    catch { }
                }).Start();
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                localForm.Visible = true;
                localForm.Freeze(false);
            }
        }
        
        // Returns the items "1", "2", tptPrpRct, tptPrpMtx, tptRmkLbl and tptRmkTbx, each with its
        // own flags for the resizing logic.
        public override List<CylaLia.Core.UI.Resizing.Control> GetScalingData()
        {
            return new List<CylaLia.Core.UI.Resizing.Control>()
            {
                new CylaLia.Core.UI.Resizing.Control("1",false),
                new CylaLia.Core.UI.Resizing.Control("2",false),
                new CylaLia.Core.UI.Resizing.Control("tptPrpRct",true,true),
                new CylaLia.Core.UI.Resizing.Control ("tptPrpMtx", true,true),
                new CylaLia.Core.UI.Resizing.Control ("tptRmkLbl", false),
                new CylaLia.Core.UI.Resizing.Control ("tptRmkTbx", false)
            };
        }
        
        private void InitializeComboBoxControls(Form form)
        {
            // The matrix is only looked up when the form's TypeEx matches FormTypeEx.
            if (form.TypeEx != FormTypeEx) return;

            var propertiesMatrixColumns = (form.Items.Item("tptPrpMtx").Specific  as SAPbouiCOM.Matrix).Columns;
            var col = propertiesMatrixColumns.Item("prpExpCol");
            // With et_DescriptionOnly, the combo column shows each valid value's description
            // instead of its code.
            col.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
        }

        // Controls, DataSources and ChooseFromLists hold no members.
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
