/*
 * Sets up the counter scheme form. It builds a counter scheme document through the UDO factory and
 * passes it with the form to UDFInitializator for user field setup, then switches three combo
 * boxes to show only their descriptions. All of this runs while the form is frozen. Errors are
 * registered and displayed, and the finally block always shows and unfreezes the form.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Interfaces;
using CylaLia.Core.UI.MTForm;
using CylaLia.Core.UI.Tools;
using CylaLia.License.Client.Entities;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme;
using CylaLia.ProcessForce.API.UI.Tools;

using SAPbouiCOM;

using Matrix = CylaLia.Core.UI.Controls.Matrix;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.CounterScheme
{
    [LoadForm("DORBEFEN_CtScheme", "UI/Forms/Custom/QualityControl/CounterScheme/CounterSchemeForm.xml", new[] { "DORBEFEN_OCTR" }, RequiredLicenceType.QualityControl, RequiredLicenceType.ProcessForce)]
    class CounterSchemeForm : AbstractFormInitializer
    {
        public CounterSchemeForm(Application application) : base(application)
        { 
        }
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                ICounterScheme Document = API.Core.Factory.UdoFactoryClass.CreateDocument("",ObjectTypes.OCounterScheme);
                // The form is passed by ref, so UDFInitializator may replace the reference that
                // SetComboBoxes and the finally block use afterwards.
                UDFInitializator.InitializeUserFields(Document,ref form);
                SetComboBoxes(form);
                
                
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }
        private void SetComboBoxes(Form form)
        {
            var items = new List<string>(1);
            items.Add("TypeCmb");
            items.Add("UoMTypeCmb");
            items.Add("QcDocCmb");
            
            var formItems = form.Items;
            try
            {
                // IDs are handled in list order. If a lookup or property set throws, the loop
                // stops and the exception reaches InitializeForm's catch.
                foreach (string item in items)
                {
                    var oItem = formItems.Item(item);
                    var comboBox = oItem.Specific as ComboBox;
                    try
                    {
                        comboBox.ExpandType = BoExpandType.et_DescriptionOnly;
                    }
                    finally
                    {
                        // Each combo box and its item are released in this inner finally, even
                        // when setting ExpandType throws. The shared Items collection is released
                        // once, after the whole loop.
                        Memory.ReleaseComObject(comboBox);
                        Memory.ReleaseComObject(oItem);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(formItems);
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
