/*
 * Prepares the counter scheme form when it opens; the LoadForm attribute links it to its XML
 * layout, the DORBEFEN_OCTR object and the required licences. InitializeForm freezes the form,
 * adds user-defined fields taken from a counter scheme document made by the factory, then sets
 * three combo boxes to show descriptions only. Any error is registered and displayed, and the form
 * is always shown and unfrozen at the end.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.CounterScheme
{
    [LoadForm("DORBEFEN_CtScheme", @"UI/Forms/Custom/QualityControl/CounterScheme/CounterSchemeForm.xml", new[] { "DORBEFEN_OCTR" }, RequiredLicenceType.LicencesQualityControl, RequiredLicenceType.LicenseFullVersion)]
    internal class CounterSchemeForm : AbstractFormInitializer
    {
        public CounterSchemeForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // The document only supplies the user field definitions; form goes by ref, so
                // InitializeUserFields may replace the reference that SetComboBoxes then uses.
                UDFInitializator.InitializeUserFields((ICounterScheme)UdoFactoryClass.CreateDocument("", ObjectTypes.CounterScheme), ref form);
                SetComboBoxes(form);
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        private void SetComboBoxes(Form form)
        {
            // These UIDs must match the combo box IDs in the form's XML layout.
            List<string> itemUids = new List<string>(1);
            itemUids.Add("TypeCmb");
            itemUids.Add("UoMTypeCmb");
            itemUids.Add("QcDocCmb");

            Items items = form.Items;
            try
            {
                foreach (string itemUid in itemUids)
                {
                    Item item = items.Item(itemUid);
                    SAPbouiCOM.ComboBox combo = item.Specific as SAPbouiCOM.ComboBox;
                    try
                    {
                        // With description-only, each combo shows its valid value descriptions
                        // instead of the stored codes.
                        combo.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                    }
                    finally
                    {
                        // Each COM wrapper is released in a finally block, so it is freed even
                        // when setting ExpandType throws.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(combo);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                    }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        internal class Controls
        {
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
                internal class Header
                {
                }
            }
        }
    }
}
