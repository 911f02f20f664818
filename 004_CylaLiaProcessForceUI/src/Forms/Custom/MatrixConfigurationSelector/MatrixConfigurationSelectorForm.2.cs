/*
 * Builds a chooser listing the columns of a matrix on another open form when this form opens. It
 * uses the static SourceForm.FormUniqueId to find that form and gets an id-to-caption map from
 * FormBindingsExtractor for the form's type and current pane level. It then adds one option button
 * per entry, chains them into a single group bound to the MtxUIdUds user data source, and
 * preselects the first one. If the source form is no longer open, or initialization throws, the
 * shared SourceForm state is reset, this form closes and a status-bar message is shown.
 */
using CylaLia.ProcessForce.Tools.BindingExtractor;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MatrixConfigurationSelector
{
    [LoadForm(@"UI/Forms/Custom/MatrixConfigurationSelector/DORBEFEN_MatrixConfigurationSelectorForm.xml", new string[] { "MtxCfgSelect" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Standard)]
    public partial class MatrixConfigurationSelectorForm : AbstractFormInitializer
    {
        public MatrixConfigurationSelectorForm(Application application) : base(application) { }

        public class Controls
        {
        }

        public class DataSources
        {
            public class UserDataSources
            {
            }
        }

        public partial class SourceForm
        {
            static SourceForm()
            {
                // Starting state shared across instances: an empty id means no source form is
                // pending.
                FormUniqueId = "";
                IsFormSettingsButtonClicked = false;
            }
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);

                // With an empty id nothing is added, and the form opens with no options.
                if (!string.IsNullOrEmpty(SourceForm.FormUniqueId))
                {
                    var openedAppForms = ConnectionHolder.Application.Forms;
                    var sourceForm = openedAppForms.Item(SourceForm.FormUniqueId);

                    if (sourceForm != null)
                    {
                        Dictionary<string, string> matrixSourceData = FormBindingsExtractor.GetMatrixData(sourceForm.TypeEx, sourceForm.PaneLevel);

                        // Each button sits 22 units below the previous one, starting at 40, so the
                        // third button gets top 40 + 44 = 84.
                        int top = 40;
                        // Stays empty for the first button so it starts the group; each later
                        // button then groups with the one added just before it.
                        string groupWithUniqueId = "";
                        string firstUniqueId = "";

                        foreach (var columnId in matrixSourceData.Keys)
                        {
                            if (string.IsNullOrEmpty(firstUniqueId))
                            {
                                firstUniqueId = columnId;
                            }

                            // The map key becomes both the item's UniqueID and its ValOn, so
                            // selecting a button writes that key into MtxUIdUds.
                            Item optionBtn = form.Items.Add(columnId, BoFormItemTypes.it_OPTION_BUTTON);
                            SetRadioButtonItemProperties(optionBtn, top);
                            top += 22;

                            OptionBtn optBtnSpecific = optionBtn.Specific as OptionBtn;
                            SetRadioButtonProperties(optBtnSpecific, Translation.GetTranslatedSAPMessage(matrixSourceData[columnId]), groupWithUniqueId, columnId);

                            groupWithUniqueId = optionBtn.UniqueID;
                        }

                        (form.Items.Item(firstUniqueId).Specific as OptionBtn).ValOn = firstUniqueId;
                        // Writing the first key into the bound data source makes the first button
                        // show as selected.
                        form.DataSources.UserDataSources.Item("MtxUIdUds").ValueEx = firstUniqueId;
                    }
                    else
                    {
                        // Clearing the shared state keeps a later opening from reusing the closed
                        // source form's id.
                        SourceForm.IsFormSettingsButtonClicked = false;
                        SourceForm.FormUniqueId = "";
                        form.Close();
                        StatusBarTools.DisplayMessage("DORBEFEN_FormSettings_SourceFormIsClosedError");
                    }
                }
            }
            catch (Exception exc)
            {
                SourceForm.IsFormSettingsButtonClicked = false;
                SourceForm.FormUniqueId = "";
                form.Close();
                StatusBarTools.DisplayErrorMessage("DORBEFEN_FormSettings_FormInitException", new object[] { exc.Message });
                ExceptionHandler.RegisterError("Initialization of Matrix Configuration Selector form has failed.", true, exc);
            }
            finally
            {
                // Runs on every path, including after Close in the failure branches.
                form.Freeze(false);
            }
        }

        private void SetRadioButtonItemProperties(Item optBtn, int top)
        {
            optBtn.Left = 5;
            optBtn.Top = top;
            optBtn.Width = 250;
            optBtn.Height = 14;
            // Clicking a button leaves the form mode unchanged.
            optBtn.AffectsFormMode = false;
        }

        private void SetRadioButtonProperties(OptionBtn optBtn, string caption, string groupWithUniqueId, string value)
        {
            // Binds to the user data source by its id; the table name argument stays empty.
            optBtn.DataBind.SetBound(true, "", "MtxUIdUds");
            optBtn.Caption = caption;
            if (!string.IsNullOrEmpty(groupWithUniqueId))
            {
                optBtn.GroupWith(groupWithUniqueId);
            }
            optBtn.ValOn = value;
        }
    }
}
