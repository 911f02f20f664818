/*
 * Sets up the counter scheme form when it opens. While the form is frozen, user fields are
 * initialized from a new counter scheme document and three combo boxes are set to show only
 * descriptions. Any exception from these steps is registered and displayed through the shared
 * exception handler. The finally block then shows the form and unfreezes it, whatever happened
 * before.
 */
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.CounterScheme
{
    /// <summary>
    /// Binds form type DORBEFEN_CtScheme to its XML layout and the DORBEFEN_OCTR object, and requires the
    /// QualityControl and Standard licence types.
    /// </summary>
    [LoadForm("DORBEFEN_CtScheme", "UI/Forms/Custom/QualityControl/CounterScheme/CounterSchemeForm.xml", new[] { "DORBEFEN_OCTR" }, global::RequiredLicenceType.QualityControl, global::RequiredLicenceType.Standard)]
    internal class CounterSchemeForm : AbstractFormInitializer
    {
        public CounterSchemeForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // User fields are read from a fresh DORBEFEN_OCTR document created with an empty key;
                // this has to happen while the form is frozen.
                UDFInitializator.InitializeUserFields((ICounterScheme)UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OCTR), ref form);
                // This runs after the user fields are set up. An exception here skips the
                // remaining combo boxes but still reaches the catch and finally blocks below.
                SetComboBoxes(form);
            }
            catch (Exception exc)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }


        // Looks up each combo box by its item ID and releases every COM object it obtains, even
        // when a step throws: the combo and the item on each loop pass, and the items collection
        // at the end.
        private void SetComboBoxes(Form form)
        {
            // The capacity of 1 is only an initial size; the list grows to hold all three IDs.
            var listCtrlIDs = new List<string>(1)
            {
                "TypeCmb",
                "UoMTypeCmb",
                "QcDocCmb"
            };
            var items = form.Items;
            try
            {
                foreach (var control in listCtrlIDs)
                {
                    var item = items.Item(control);
                    var combo = item.Specific as ComboBox;
                    try
                    {
                        // The combo box shows only the description of each valid value.
                        combo.ExpandType = BoExpandType.et_DescriptionOnly;
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(combo);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                    }
                }
            }
            finally
            {
                // The collection is released only after the loop, because every pass reads items
                // from it.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        internal class Controls
        {
            public Controls()
            {
            }
        }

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
                
                internal class Header
                {
                    public Header()
                    {
                    }
                }
            }
        }
    }
}
