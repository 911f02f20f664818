/*
 * Builds a SAP Business One form that lists the matrices of another open form as one radio-button
 * group, so the user can pick one. The caller stores the other form's unique id in the static
 * SourceForm.FormUniqueId before this form opens. InitializeForm looks that form up and reads its
 * matrices for the current pane level from FormBindingsExtractor. It then adds one option button
 * per matrix, each bound to the user data source MtxUIdUds. If the source form is gone or setup
 * throws, the static state is cleared and this form closes.
 */
using CylaLia.ProcessForce.Tools.BindingExtractor;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MatrixConfigurationSelector
{
    [LoadForm("DORBEFEN_MtxCfgSelect", @"UI/Forms/Custom/MatrixConfigurationSelector/DORBEFEN_MatrixConfigurationSelectorForm.xml", new[] { "MtxCfgSelect" }, RequiredLicenceType.FormSettings, RequiredLicenceType.ProcessForce)]
    public partial class MatrixConfigurationSelectorForm : AbstractFormInitializer
    {
        public class SourceForm
        {
            /// <summary>
            /// Static, so it is shared by every instance and must be set before InitializeForm
            /// runs.
            /// </summary>
            public static string FormUniqueId { get; set; }
            public static bool IsFormSettingsButtonClicked { get; set; }

            static SourceForm()
            {
                FormUniqueId = "";
                IsFormSettingsButtonClicked = false;
            }
        }

        public class Controls
        {
        }

        public class DataSources
        {
            public class UserDataSources
            {
            }
        }

        public MatrixConfigurationSelectorForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing avoids redrawing while items are added; the finally block unfreezes
                // even when setup fails.
                form.Freeze(true);
                // With no source id set, the form stays as loaded and gets no buttons.
                if (!string.IsNullOrEmpty(SourceForm.FormUniqueId))
                {
                    var sourceForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(SourceForm.FormUniqueId);
                    if (sourceForm != null)
                    {
                        // Each key is used both as the new item's id and as its ValOn; the value
                        // is the text passed to the translation for the caption.
                        var matrixDict = FormBindingsExtractor.GetMatrixData(sourceForm.TypeEx, sourceForm.PaneLevel);
                        // Each button sits 22 below the previous one, so the first is at 40, the
                        // second at 62 and the third at 84.
                        int top = 40;
                        string groupWith = "";
                        string firstElementToBeChecked = "";
                        foreach (var matrixD
                            in matrixDict.Keys)
                        {
                            if (string.IsNullOrEmpty(firstElementToBeChecked))
                                firstElementToBeChecked = matrixD;
                            var radioBtnItem = form.Items.Add(matrixD, SAPbouiCOM.BoFormItemTypes.it_OPTION_BUTTON);
                            SetRadioButtonItemProperties(radioBtnItem, top);
                            top += 22;
                            var radioBtn = radioBtnItem.Specific as SAPbouiCOM.OptionBtn;
                            SetRadioButtonProperties(radioBtn, Translation.GetTranslatedSAPMessage(matrixDict[matrixD]), groupWith, matrixD);
                            // Chaining each button to the one before it puts all of them into a
                            // single group; the first has no partner.
                            groupWith = radioBtnItem.UniqueID;
                        }
                        (form.Items.Item(firstElementToBeChecked).Specific as SAPbouiCOM.OptionBtn).ValOn = firstElementToBeChecked;
                        form.DataSources.UserDataSources.Item("MtxUIdUds").ValueEx = firstElementToBeChecked;
                    }
                    else
                    {
                        // Clearing the shared state keeps a later opening from reusing a stale id.
                        SourceForm.IsFormSettingsButtonClicked = false;
                        SourceForm.FormUniqueId = "";
                        form.Close();
                        StatusBarTools.DisplayMessage("DORBEFEN_FormSettings_SourceFormIsClosedError");
                    }
                }
            }
            catch (Exception ex)
            {
                SourceForm.IsFormSettingsButtonClicked = false;
                SourceForm.FormUniqueId = "";
                form.Close();
                StatusBarTools.DisplayErrorMessage("DORBEFEN_FormSettings_FormInitException", new object[] { ex.Message });
                ExceptionHandler.RegisterError("Initialization of Matrix Configuration Selector form has failed.", true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        private void SetRadioButtonItemProperties(SAPbouiCOM.Item optBtn, int top)
        {
            // Fixed layout: 250 wide and 14 high at the left margin, with only Top varying.
            optBtn.Left = 5;
            optBtn.Top = top;
            optBtn.Width = 250;
            optBtn.Height = 14;
            // Choosing a matrix does not switch the form into update mode.
            optBtn.AffectsFormMode = false;
        }

        private void SetRadioButtonProperties(SAPbouiCOM.OptionBtn optBtn, string caption, string groupWithUniqueId, string value)
        {
            // All buttons share MtxUIdUds, so it holds the ValOn of whichever button is selected.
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
