/*
 * Shows the form bound by the LoadForm attribute and does no other setup, since InitializeForm
 * only makes the form visible. The nested Controls, DataSources, ChooseFromLists and
 * ContextMenuItems classes hold nothing beyond parameterless constructors.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.IngredientClassification
{
    /// <summary>
    /// Binds this initializer to the form type "DORBEFEN_IgdClass", loaded from the XML file given,
    /// and limits it to the two listed licence types.
    /// </summary>
    [LoadForm("DORBEFEN_IgdClass",
        "UI/Forms/Custom/Ingredients/IngredientClassification/DORBEFEN_IngredientClassificationForm.xml",
        new[] { "DORBEFEN_IDTCSS" },
        RequiredLicenceType.Small_Medium_Enterprise,
        RequiredLicenceType.Small_Medium_Begin
    )]
    internal class IngredientClassificationForm : AbstractFormInitializer
    {
        #region Constructor

        public IngredientClassificationForm(Application application) : base(application)
        {
        }

        #endregion

        #region Methods

        // The try block is empty, so the finally only sets Visible. Unlike
        // IngredientClassificationTypeForm, no freeze, data load or error reporting happens here.
        public override void InitializeForm(Form form)
        {
            try
            {
            }
            finally
            {
                // There is no catch, so if setting Visible throws, the exception reaches the
                // caller.
                form.Visible = true;
            }
        }

        #endregion

        #region Controls

        public class Controls
        {
            #region Constructor

            public Controls()
            {
            }

            #endregion
        }

        #endregion

        #region Data Sources

        // Groups the DataTables, DbDataSources and UserDataSources classes, which like this one
        // have only an empty constructor.
        public class DataSources
        {

            #region Constructor

            public DataSources()
            {
            }

            #endregion

            public class DataTables
            {


                #region Constructor

                public DataTables()
                {
                }

                #endregion

            }

            public class DbDataSources
            {

                #region Constructor

                public DbDataSources()
                {
                }

                #endregion

            }

            public class UserDataSources
            {

                #region Constructor

                public UserDataSources()
                {
                }

                #endregion

            }

        }

        #endregion

        #region Choose From Lists

        // Declares no choose-from-list members, only its constructor.
        public class ChooseFromLists
        {


            #region Constructor

            public ChooseFromLists()
            {
            }

            #endregion

        }

        #endregion
        #region Context Menu Items

        public class ContextMenuItems
        {

            #region Constructor

            public ContextMenuItems()
            {
            }

            #endregion

        }

        #endregion

    }
}
