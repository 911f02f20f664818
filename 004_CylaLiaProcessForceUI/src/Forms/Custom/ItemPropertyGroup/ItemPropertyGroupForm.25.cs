/*
 * Registers the item property group screen for form type DORBEFEN_30, with the same licence tier,
 * logging and exception reporting as the property screen. InitializeForm adds nothing beyond the
 * XML layout, and IsObjectAlive checks whether a given item UID exists on a form. The nested
 * classes are empty holders for control, column and user data source identifiers.
 */
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using RequiredLicenceType = CylaLia.Core.UI.RequiredLicenceType;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Database.UDT;
using CylaLia.ProcessForce.Initialization.UserDefinitions;
using CylaLia.ProcessForce.Initialization.UserFields;
using CylaLia.ProcessForce.Initialization.UDOs;
using CylaLia.Core.UI.Resizing;
using Microsoft.Win32;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertyGroup
{
    /// <summary>
    /// Layout for form type DORBEFEN_30, loaded only under an Intermediate licence, with the same
    /// logging and exception reporting as the property screen.
    /// </summary>
    [LoadForm("UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", new string[] { "DORBEFEN_30" },
        RequiredLicenceType.Intermediate, RequiredLicenceType.None)]
    [LogMethod(MockParameters = new string[] { "form" }
        , AttributeExclusion = true)]
    [LogException(ReportException = true)]
    class ItemPropertyGroupForm : AbstractFormInitializer
    {

        public ItemPropertyGroupForm(SAPbouiCOM.Application application) : base(application)
        { }

        // Excluded from logging and empty, so setup ends with the base initializer and the layout.
        [LogIgnore]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }
        // Compares UIDs with C# string equality, which is ordinal and case-sensitive, so "abc"
        // does not match "ABC"; returns at the first hit and false when none matches.
        private bool IsObjectAlive(SAPbouiCOM.Form form, string uniqueId)
        {
            bool Alive = false;
            foreach (SAPbouiCOM.Item item in form.Items)
            {
                if (item.UniqueID == uniqueId)
                {
                    Alive = true;
                    break;
                }
            }
            return Alive;
        }
        // Empty holders for sub-group control and column identifiers.
        internal class Controls
        {
            internal class Subgroups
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
    }
}
