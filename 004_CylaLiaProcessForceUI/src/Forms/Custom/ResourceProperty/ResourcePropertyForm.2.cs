/*
 * Sets up the resource property form for form type DORBEFEN_17, which needs both the Quality
 * Management and base licences. InitializeForm first hands the loaded form to the resizer of the
 * item event registered for this form type. It then adds user-defined fields from a new resource
 * property document. IsObjectAlive reports whether an item with a given unique ID is on a form.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using SAPbouiCOM.Framework;
using Factory = CylaLia.ProcessForce.API.Core.Factory;
using UIInitializator = CylaLia.Core.UI.UIInitializator;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ResourceProperty
{
    [LoadForm("UI/Forms/Custom/ResourceProperty/DORBEFEN_ResourcePropertyForm.xml", new string[] { "DORBEFEN_17" }, RequiredLicenceType.QualityManagement, RequiredLicenceType.BaseProcessForce)]
    internal class ResourcePropertyForm : AbstractFormInitializer
    {
        public ResourcePropertyForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        // There is no try block here, so any exception from the resizer or field setup reaches the
        // caller.
        public override void InitializeForm(Form form)
        {
            (UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as Core.UI.Events.ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);
            UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.tResourceProperty) as IResourceProperty, ref form);
        }
        // Scans form.Items in order and returns true at the first item whose UniqueID equals
        // uniqueId; with no items or no match it returns false.
        bool IsObjectAlive(Form form, string uniqueId)
        {
            var isAlive = false;
            var enumerator = form.Items.GetEnumerator();
            while (enumerator.MoveNext())
            {
                // String == is an exact, case-sensitive comparison, so "Dst" does not match "dst".
                if (((Item)enumerator.Current).UniqueID == uniqueId)
                {
                    isAlive = true;
                    break;
                }
            }
            return isAlive;
        }


    }
}
