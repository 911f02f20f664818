/*
 * Initializes the label form under the PFNEU licence type. It freezes the form, shows any
 * exception's message on the status bar under the ProcessForce init-error key, and unfreezes the
 * form in a finally block.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Label
{
    [LoadForm("DORBEFEN_Label", "UI/Forms/Custom/Label/DORBEFEN_LabelForm.xml", "DORBEFEN_61", RequiredLicenceType.PFNEU, RequiredLicenceType.None)]
    internal class LabelForm : AbstractFormInitializer
    {
        public LabelForm(SAPbouiCOM.Application application) : base(application) { }

        [Log(AttributePriority = 0, AttributeExclude = true)]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
                    form.Freeze(true);
          {
            try
          {
          }
            catch (Exception e)
          {
            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { (object)e.Message });
          }
                finally
          {
            // The finally block runs whether or not the catch was entered, so the form is unfrozen
            // before the method returns.
            form.Freeze(false);
          }
        }
                }

        internal class Controls
        {
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }
    }
}
