/*
 * Declares the item phrases screen as a form initializer and names its string identifiers: a
 * rectangle and a code box in Controls, and one choose-from-list in ChooseFromLists. The
 * InitializeForm override is empty, so none of these names is used within this class.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Core.ResourcesStructure.Selection;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.UI.Base.Forms;
using CylaLia.ProcessForce.UI.Forms.Base.RoutingSelectionLine;
using SAPbobsCOM;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases
{
    [LoadForm("DORBEFEN_OIPhra", "UI/Forms/Custom/ItemPhrases/DORBEFEN_ItemPhrasesForm.xml", new string[] { "DORBEFEN_35" }, RequiredLicenceType.BasicLicense, RequiredLicenceType.ProcessForce)]
   internal class ItemPhrasesForm : AbstractFormInitializer
    {
        public ItemPhrasesForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            
        }

        internal class Controls
        {
           

           /// <summary>
           /// Static, so callers read it through the type, as ItemPhrasesForm.Controls.Rectangle,
           /// without creating a Controls instance.
           /// </summary>
           internal static string Rectangle = "ClassRect";

           internal static string PhCodeETB = "CodBox";
        }

        internal class DataSources
        {

            internal class DataTables
            {

               
            }

            internal class DbDataSources
            {

                
            }

            internal class UserDataSources
            {

                

            }
        }

        // This is a struct rather than a class, but it holds only a static field, so no instance
        // is needed to read GroupCFL.
        public struct ChooseFromLists
        {
            
           public static string GroupCFL = "CFL_1";

        }
    }
}
