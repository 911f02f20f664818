/*
 * Registers the item phrase group screen against form type DORBEFEN_36, with its layout given as a
 * backslash path. InitializeForm does nothing, so the screen relies entirely on the XML layout and
 * the base initializer.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.UDT;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Initialization.UDOs;
using CylaLia.ProcessForce.Initialization.UserDefinitions;
using CylaLia.ProcessForce.Initialization.UserFields;
using PostSharp.Patterns.Diagnostics;
using RequiredLicenceType = CylaLia.Core.UI.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrasesGroup
{
    /// <summary>
    /// Backslash-separated path, unlike the other screens; layout for form type DORBEFEN_36 under an
    /// Intermediate licence.
    /// </summary>
    [LoadForm("UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesGroupForm.xml", new string[] { "DORBEFEN_36" },
        RequiredLicenceType.Intermediate, RequiredLicenceType.None)]
    [LogMethod(MockParameters = new string[] { "form" }
        , AttributeExclusion = true)]
    [LogException(ReportException = true)]
    class ItemPhraseGroupForm : AbstractFormInitializer
    {
        public ItemPhraseGroupForm(SAPbouiCOM.Application appl) : base(appl) { }

        // Excluded from logging and left empty, so no controls are changed after the layout loads.
        [LogIgnore]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {

        }
    }
}
