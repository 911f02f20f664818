/*
 * Supplies the initializer for the screen that groups item groups. Its shape matches the item
 * group form: the constructor passes the application to the base class, and InitializeForm only
 * freezes and unfreezes the form. The nested classes declare only parameterless constructors.
 */
using SAPbouiCOM;

using CylaLia.Core.UI;

using CylaLia.Core.UI.Forms;

using CylaLia.Core.UI.Forms.Interfaces;

using CylaLia.Core.UI.Forms.UDO;

using CylaLia.Core.UI.Menu;

using CylaLia.Core.UI.ChooseFromLists;

using CylaLia.Core.UI.Attributes;

using PostSharp.Patterns.Diagnostics;

using CylaLia.Core.UI.Browser;

using CylaLia.Core.UI.Grid;



namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroupGroup

{
    /// <summary>
    /// Same licence pair as the item group form, but under its own form type DORBEFEN_38 and XML file.
    /// </summary>
    [LoadForm("UI/Forms/Custom/ItemGroupGroup/DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_38", RequiredLicenceType.CylaLiaView, RequiredLicenceType.ProcessForce)]

    class ItemGroupGroupForm : AbstractFormInitializer

    {

        public ItemGroupGroupForm(Application application)

          : base(application)

        { }



        [Log]

        public override void InitializeForm(Form form)

        {

            // Nothing runs between freezing and unfreezing, so this form gets no changes beyond
            // what the base class and its layout provide.
            form.Freeze(true);



            form.Freeze(false);

        }



        internal class Controls

        {

            public Controls() { }

        }



        /// <summary>
        /// The three nested holders split data sources by kind, and like ChooseFromLists below they
        /// contain no members.
        /// </summary>
        internal class DataSources

        {

            public DataSources() { }



            internal class DataTables

            {

                public DataTables() { }

            }



            internal class DbDataSources

            {

                public DbDataSources() { }

            }



            internal class UserDataSources

            {

                public UserDataSources() { }

            }

        }



        internal class ChooseFromLists

        {

            public ChooseFromLists() { }

        }

    }

}
