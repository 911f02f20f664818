/*
 * Sets up the Defect form: the attribute ties the form id to its XML layout and licence types, and
 * InitializeForm freezes the form during setup, reports any failure, and then shows and unfreezes
 * the form whatever happened.
 */
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Exceptions;
using CylaLia.Core.ProcessForceObjects.Objects;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;
using BoFieldsType = SAPbobsCOM.BoFieldTypes;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
    /// <summary>
    /// The attribute pairs the form id with its XML layout file and names PPLANNING and PCAPACITY
    /// as the licence types it requires.
    /// </summary>
    [LoadForm("DORBEFEN_Defect", "UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml", new[] { "DORBEFEN_42" }, RequiredLicenceType.PPLANNING, RequiredLicenceType.PCAPACITY)]
    internal class DefectForm : AbstractFormInitializer
    {
        public DefectForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops the form from redrawing during setup. If the call throws, the
                // catch shows the message on the status bar and registers the error instead of
                // letting it propagate.
                form.Freeze(true);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Runs on every path through the try, so the form becomes visible and is unfrozen
                // even after a failure and is not left frozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // This nested class and the ones below it have no members, and their constructors do
        // nothing.
        internal class Controls
        {
            public Controls()
            {
            }
        }

        /// <summary>
        /// class contains Datasourcess declaration
        /// </summary>
        internal class DataSources
        {
            public DataSources()
            {
            }

            internal class UserDataSources
            {
                public UserDataSources()
                {
                }
            }
        }

        /// <summary>
        /// class contains ChoosefromList declaration
        /// </summary>
        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
    }
}
