/*
 * Sets up the substitute form when it loads: an empty substitute document drives the user-defined
 * field setup, the item event registered for this form type updates the form's size, and the form
 * is then shown. The nested classes group the form's Revisions, BomConfigurations and Data areas
 * by controls, data sources, choose-from lists and context menus, and in this code each one
 * declares only an empty constructor.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using static CylaLia.ProcessForce.API.Globals;

using CylaLia.ProcessForce.Core.Logging;
using CylaLia.ProcessForce.API.UI.Tools;
namespace CylaLia.ProcessForce.UI.Forms.Custom.Substitute
{
    /// <summary>
    /// The form opens only under an inventory licence and is bound to the "DORBEFEN_Substitute" form
    /// type.
    /// </summary>
    [LoadForm("DORBEFEN_Substitute", @"UI/Forms/Custom/Substitute/SubstituteForm.xml", new[] { "DORBEFEN_Substitute" }, RequiredLicenceType.Inventory)]
    public class SubstituteForm : AbstractFormInitializer
    {
        public SubstituteForm(Application application) : base(application)
        {
        }

        // Groups the form's grids by area, and Revisions, BomConfigurations and Data each nest a
        // Columns class for their column set.
        public class Controls
        {
            public Controls()
            {
            }

            internal class Revisions
            {
                public Revisions()
                {
                }

                internal class Columns
                {
                    public Columns()
                    {
                    }
                }
            }
            internal class BomConfigurations
            {
                public BomConfigurations()
                {
                }

                internal class Columns
                {
                    public Columns()
                    {
                    }
                }
            }
            internal class Data
            {
                public Data()
                {
                }
                internal class Columns
                {
                    public Columns()
                    {
                    }
                }
            }

        }
        // Splits the form's data sources into user data sources, grouped as Header, Revisions and
        // BomConfigurations, and data tables, where Data again nests a Columns class.
        public class DataSources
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
                internal class Revisions
                {
                    public Revisions()
                    {
                    }
                }
                internal class BomConfigurations
                {
                    public BomConfigurations()
                    {
                    }
                }
            }

            internal class DataTables
            {
                public DataTables()
                {
                }
                

                internal class Data
                {
                    public Data()
                    {
                    }

                internal class Columns
                    {
                        public Columns()
                        {
                        }
                    }
                }
            }
        }
        // Choose-from lists follow the same Header, Revisions and BomConfigurations split as the
        // user data sources.
        public class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
            internal class Header
            {
                public Header()
                {
                }
            }
            internal class Revisions
            {
                public Revisions()
                {
                }
            }
            internal class BomConfigurations
            {
                public BomConfigurations()
                {
                }
            }
            
        }
        


        
        // Unlike the other groups, this class is internal, so the context menu grouping for
        // Revisions and BomConfigurations is visible only within this assembly.
        internal class ContextMenus
        {
            public ContextMenus()
            {
            }
            internal class Revisions
            {
                public Revisions()
                {
                }
            }
            internal class BomConfigurations
            {
                public BomConfigurations()
                {
                }
            }
        }




        // Runs when the form opens. User fields are set up before the resizer registered for
        // FormType is updated from the loaded form. The form is shown in the finally block even if
        // either step throws, and the exception still passes up to the caller.
        public override void InitializeForm(Form form)
        {
            try
            {
                // The document is created with an empty code and the substitute object type, then
                // cast with as, so a document that does not implement ISubstitute reaches
                // InitializeUserFields as null.
                UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument("",ObjectTypes._Substitute) as ISubstitute, ref form);
                (CylaLia.Core.UI.UIInitializator.ItemEventRegister.GetProperEvent(FormType) as CylaLia.Core.UI.Events.ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);
            }
            finally
            {
                form.VisibleEx = true;
            }
        }



    }
}
