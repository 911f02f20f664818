/*
 * Builds and tracks the right-click "add row" and "delete row" menu entries for the matrix and
 * grid controls of SAPbouiCOM forms. InitializeMatrixCollection must run first. It scans the form
 * XML templates and fills static dictionaries keyed by "FormType|ItemUID", with menu IDs of the
 * form "FormType|ItemUID|add" and "FormType|ItemUID|del". When a context menu opens,
 * InitializeContextMenuEx adds the two entries and records the clicked rows, column UID and form
 * UID under that key. Menu event handlers later cut the chosen menu ID back to the key to read
 * those values and run AddRow or DeleteRow on the UDO data, and DisposeContextMenu removes the
 * entries and resets the stored state.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Extensibility;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    /// <summary>
    /// PostSharp logging is multicast only to public members, so private helpers such as
    /// GetSelectedRowNumbers and Dispose are not logged through this attribute.
    /// </summary>
    [Log("extreeme", AttributeTargetMemberAttributes = MulticastAttributes.Public)]
    internal class MatrixContextMenuManager
    {
        /// <summary>
        /// Menu ID of the add entry for each "FormType|ItemUID" key; for example, "F|mtx" maps to
        /// "F|mtx|add". All six context-menu dictionaries receive the same keys in
        /// InitializeMatrixCollection, and the rest of the class only reads or overwrites existing
        /// entries.
        /// </summary>
        private static Dictionary<string, string> contextMenuAddUids = new Dictionary<string, string>();

        /// <summary>
        /// Menu ID of the delete entry for each key, built as "&lt;key&gt;|del".
        /// </summary>
        private static Dictionary<string, string> contextMenuDelUids = new Dictionary<string, string>();

        /// <summary>
        /// Row numbers recorded at the last right-click on the control. The list is empty after
        /// initialization and holds a single -1 after a reset.
        /// </summary>
        private static Dictionary<string, List<int>> contextMenuRowNos = new Dictionary<string, List<int>>();

        /// <summary>
        /// Column UID recorded at the last right-click; an empty string when nothing is stored or
        /// after a reset.
        /// </summary>
        private static Dictionary<string, string> contextMenuColumnUids = new Dictionary<string, string>();

        /// <summary>
        /// UID of the form instance recorded at the last right-click; an empty string when nothing
        /// is stored or after a reset.
        /// </summary>
        private static Dictionary<string, string> contextMenuFormUids = new Dictionary<string, string>();

        /// <summary>
        /// Item type text taken from the template XML. It is compared with "127" (matrix) and "128"
        /// (grid) to decide which clicked rows are valid and how selected rows are read.
        /// </summary>
        private static Dictionary<string, string> contextMenuMatrixType = new Dictionary<string, string>();

        /// <summary>
        /// Maps each form type to its matrix and grid item UIDs in document order; it is only read
        /// during initialization.
        /// </summary>
        private static Dictionary<string, List<string>> matrixCollection = new Dictionary<string, List<string>>();

        /// <summary>
        /// Runs parallel to matrixCollection: the same form type and index give the type text of
        /// the same item.
        /// </summary>
        private static Dictionary<string, List<string>> matrixTypeCollection = new Dictionary<string, List<string>>();

        /// <summary>
        /// Set only after both phases of InitializeMatrixCollection finish. A failure leaves it
        /// false even if some dictionaries were already partly filled.
        /// </summary>
        private static bool isMatrixCollectionInitialized = false;

        public static bool IsMatrixCollectionInitialized { get { return isMatrixCollectionInitialized; } }

        /// <summary>
        /// Reads every "*Form.xml" file under UI\Forms of the current directory, including
        /// subfolders, and then creates the menu keys for each matrix or grid found. Call it once.
        /// A second call finds the keys already present, and if any matrix was found, the Add calls
        /// in the second phase throw.
        /// </summary>
        public static void InitializeMatrixCollection()
        {
            try
            {
                // XML dosyalarinin hepsini bul ve icinden gerekli matrixleri ata
                string[] templateFormXmlPaths = Directory.GetFiles(Path.Combine(Environment.CurrentDirectory, "UI", "Forms"), "*Form.xml", SearchOption.AllDirectories);

                // Holds the path being read so that the outer error message can name it. After the
                // loop it keeps the last path, so a failure in the second phase reports that last
                // file.
                string templateFormXmlPath = string.Empty;

                try
                {
                    for (int i = 0; i < templateFormXmlPaths.Length; i++)
                    {
                        try
                        {
                            templateFormXmlPath = templateFormXmlPaths[i];

                            XDocument xmlDoc = XDocument.Load(templateFormXmlPaths[i]);

                            // Takes the FormType of every form element, but only the first is
                            // used. A file with no form element makes First throw, and a form
                            // without a FormType attribute makes .Value throw. In both cases the
                            // empty catch of this loop skips the file.
                            IEnumerable<string> formTypeIE = from node in xmlDoc.Descendants("form") select node.Attribute("FormType").Value;

                            if (formTypeIE != null)
                            {
                                string formType = formTypeIE.First();

                                if (!string.IsNullOrEmpty(formType))
                                {
                                    // Collects the item elements under each form with the matching
                                    // FormType. Only the first form's items are used below.
                                    IEnumerable<IEnumerable<XElement>> matrixItems = (from node in xmlDoc.Descendants("form") where (string)node.Attribute("FormType") == formType select node.Descendants("item"));

                                    if (matrixItems != null)
                                    {
                                        // Keeps the UIDs of items whose type attribute equals the
                                        // numeric value of it_MATRIX or it_GRID written as a
                                        // string.
                                        IEnumerable<string> uidValues = from node in matrixItems.First().ToList() where ((string)node.Attribute("type") == (System.Convert.ToInt32(SAPbouiCOM.BoFormItemTypes.it_MATRIX)).ToString() || (string)node.Attribute("type") == (System.Convert.ToInt32(SAPbouiCOM.BoFormItemTypes.it_GRID)).ToString()) select node.Attribute("uid").Value;

                                        // Applies the same filter as above but selects the type,
                                        // so position n in both lists describes the same item.
                                        IEnumerable<string> typeValues = from node in matrixItems.First().ToList() where ((string)node.Attribute("type") == (System.Convert.ToInt32(SAPbouiCOM.BoFormItemTypes.it_MATRIX)).ToString() || (string)node.Attribute("type") == (System.Convert.ToInt32(SAPbouiCOM.BoFormItemTypes.it_GRID)).ToString()) select node.Attribute("type").Value;

                                        if (uidValues != null)
                                        {
                                            try
                                            {
                                                // If an earlier file already added this FormType,
                                                // Add throws. The wrapped exception is swallowed by
                                                // the per-file catch, so the first file processed
                                                // keeps the entry and the later one is ignored.
                                                matrixCollection.Add(formTypeIE.First(), uidValues.ToList());
                                                
                                                if (typeValues != null)
                                                {
                                                    matrixTypeCollection.Add(formTypeIE.First(), typeValues.ToList());
                                                }
                                                else
                                                {
                                                    matrixTypeCollection.Add(formTypeIE.First(), new List<string>());
                                                }

                                                continue;
                                            }
                                            catch (Exception ex)
                                            {
                                                throw new Exception(string.Format("An error occurred while the Context Menu collection was initializing. Form Type: {0}.", formTypeIE.First()), ex);
                                            }
                                        }

                                        try
                                        {
                                            matrixCollection.Add(formTypeIE.First(), new List<string>());
                                            matrixTypeCollection.Add(formTypeIE.First(), new List<string>());
                                        }
                                        catch (Exception ex)
                                        {
                                            throw new Exception(string.Format("An error occurred while the Context Menu collection was initializing. Form Type: {0}.", formTypeIE.First()), ex);
                                        }
                                    }
                                }
                            }
                        }
                        catch { }
                    }

                    // Bulunan herbir matrix uid icin context menuleri olustur
                    foreach (string key in matrixCollection.Keys)
                    {
                        // Form types whose templates contain no matrix or grid get no menu keys.
                        if (matrixCollection[key].Count > 0)
                        {
                            // Index into matrixTypeCollection[key]. It advances with the UID loop
                            // so each UID is paired with its own type.
                            int i = 0;

                            foreach (string item in matrixCollection[key])
                            {
                                try
                                {
                                    // Example: form type "F" with matrix "mtx" gives key "F|mtx",
                                    // add ID "F|mtx|add" and delete ID "F|mtx|del".
                                    string name = string.Format("{0}|{1}", key, item);

                                    // A UID repeated within one template makes Add throw here. The
                                    // error is wrapped twice on its way out, and the method ends
                                    // without setting isMatrixCollectionInitialized.
                                    contextMenuAddUids.Add(name, string.Format("{0}|add", name));
                                    contextMenuDelUids.Add(name, string.Format("{0}|del", name));
                                    contextMenuRowNos.Add(name, new List<int>());
                                    contextMenuColumnUids.Add(name, string.Empty);
                                    contextMenuFormUids.Add(name, string.Empty);
                                    contextMenuMatrixType.Add(name, matrixTypeCollection[key][i]);

                                    i++;
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception(string.Format("An error occurred while the Context Menu collection was initializing. Form Type: {0}. Matrix Unique ID: {1}.", key, item), ex);
                                }
                            }
                        }
                    }

                    isMatrixCollectionInitialized = true;
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format("The Context Menu collection for matrix controls could not be initialized. {0}", templateFormXmlPath), ex);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Adds the entries to menuItem through MenuCreationParams and stores only the clicked row.
        /// InitializeContextMenuEx does the same through ContextMenuManagerCreation and also
        /// records the selected rows.
        /// </summary>
        [Obsolete()]
        public static void InitializeContextMenu(string formType, PContextMenuInfo eventInfo, ref MenuItem menuItem)
        {
            try
            {
                // Builds the lookup key: formType, a '|', then the UID of the right-clicked item.
                string contextMenuInfoControlType = String.Format("{0}|{1}", formType, eventInfo.ItemUID);

                // A control that was not found in the template scan has no entries, and the method
                // then does nothing.
                if (contextMenuAddUids.ContainsKey(contextMenuInfoControlType) && contextMenuDelUids.ContainsKey(contextMenuInfoControlType) && contextMenuMatrixType.ContainsKey(contextMenuInfoControlType))
                {
                    try
                    {
                        // A matrix needs a nonzero row, while a grid accepts row 0 and above; this
                        // matches the numbering read in GetSelectedRowNumbers (matrix rows from 1,
                        // grid rows from 0). Example: a matrix click reporting Row 0 adds no
                        // entries.
                        if ((eventInfo.Row != 0 && contextMenuMatrixType[contextMenuInfoControlType] == "127") || (eventInfo.Row >= 0 && contextMenuMatrixType[contextMenuInfoControlType] == "128"))//it_MATRIX
                        {
                            // One params object is reused for both entries; each AddEx call uses
                            // the values it holds at that moment.
                            MenuCreationParams menuCreationParams = (MenuCreationParams)ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);

                            // Add
                            menuCreationParams.Type = BoMenuType.mt_STRING;
                            menuCreationParams.UniqueID = contextMenuAddUids[contextMenuInfoControlType];
                            menuCreationParams.String = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MatrixContextMenuAdd");
                            // Count + 1 places the entry after the existing submenus. The value is
                            // read again for the delete entry, after the add entry is already
                            // there.
                            menuCreationParams.Position = menuItem.SubMenus.Count + 1;
                            menuCreationParams.Enabled = true;
                            menuItem.SubMenus.AddEx(menuCreationParams);

                            // Delete
                            menuCreationParams.Type = BoMenuType.mt_STRING;
                            menuCreationParams.UniqueID = contextMenuDelUids[contextMenuInfoControlType];
                            menuCreationParams.String = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MatrixContextMenuDel");
                            menuCreationParams.Position = menuItem.SubMenus.Count + 1;
                            menuCreationParams.Enabled = true;
                            menuItem.SubMenus.AddEx(menuCreationParams);

                            // Row no
                            contextMenuRowNos[contextMenuInfoControlType] = new List<int>() { eventInfo.Row };

                            // Column uid
                            contextMenuColumnUids[contextMenuInfoControlType] = eventInfo.ColUID;

                            // Form uid
                            contextMenuFormUids[contextMenuInfoControlType] = eventInfo.FormUID;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("The Context Menu items could not be created.", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Called when a context menu opens. For a known matrix or grid with a valid row, it asks
        /// manager to add the add and delete entries, passing the same message keys the obsolete
        /// variant translates. It then stores the rows, column UID and form UID for the menu event
        /// that follows.
        /// </summary>
        public static void InitializeContextMenuEx(string formType, PContextMenuInfo eventInfo, ContextMenuManagerCreation manager)
        {
            try
            {
                string contextMenuInfoControlType = String.Format("{0}|{1}", formType, eventInfo.ItemUID);

                if (contextMenuAddUids.ContainsKey(contextMenuInfoControlType) && contextMenuDelUids.ContainsKey(contextMenuInfoControlType) && contextMenuMatrixType.ContainsKey(contextMenuInfoControlType))
                {
                    try
                    {
                        // Uses the same row rule as InitializeContextMenu: a matrix needs a
                        // nonzero row, a grid accepts row 0 or higher.
                        if ((eventInfo.Row != 0 && contextMenuMatrixType[contextMenuInfoControlType] == "127") || (eventInfo.Row >= 0 && contextMenuMatrixType[contextMenuInfoControlType] == "128"))//it_MATRIX
                        {
                            // Add
                            manager.AddNewMenu(
                                contextMenuAddUids[contextMenuInfoControlType],
                                "DORBEFEN_MatrixContextMenuAdd",
                                ContextMenuManagerCreation.MenuType.mt_String);

                            // Delete
                            manager.AddNewMenu(
                               contextMenuDelUids[contextMenuInfoControlType],
                               "DORBEFEN_MatrixContextMenuDel",
                               ContextMenuManagerCreation.MenuType.mt_String);

                            // Row no
                            contextMenuRowNos[contextMenuInfoControlType] = GetSelectedRowNumbers(formType, eventInfo);

                            // Column uid
                            contextMenuColumnUids[contextMenuInfoControlType] = eventInfo.ColUID;

                            // Form uid
                            contextMenuFormUids[contextMenuInfoControlType] = eventInfo.FormUID;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("The Context Menu items could not be created.", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the right-clicked row followed by every selected row of the control. The list
        /// starts with eventInfo.Row so that GetMatrixRowNo reads it first, and Distinct drops the
        /// repeat when the clicked row is also selected. Example: clicking row 3 of a matrix with
        /// rows 1 and 3 selected builds 3, 1, 3 and returns 3, 1.
        /// </summary>
        private static List<int> GetSelectedRowNumbers(string formType, PContextMenuInfo eventInfo)
        {
            List<int> selectedRows = new List<int>() { eventInfo.Row };

            // The item collection and item are COM objects and are released in the outer finally,
            // even when reading rows fails.
            Items items = eventInfo.CurrentForm.Items;
            Item item = items.Item(eventInfo.ItemUID);

            try
            {
                string contextMenuInfoControlType = String.Format("{0}|{1}", formType, eventInfo.ItemUID);

                // The caller has already checked that this key exists. A type other than the two
                // below leaves only the clicked row in the list.
                switch (contextMenuMatrixType[contextMenuInfoControlType])
                {
                    case "127"://it_MATRIX
                        Matrix mtrx = item.Specific as Matrix;

                        try
                        {
                            // Matrix rows are checked from 1 to RowCount.
                            for (int i = 1; i <= mtrx.RowCount; i++)
                            {
                                if (mtrx.IsRowSelected(i))
                                    selectedRows.Add(i);
                            }
                        }
                        finally
                        {
                            // Releases the matrix object in finally so it is let go even if a
                            // selection check throws.
                            Memory.ReleaseComObject(mtrx);
                        }

                        break;
                    case "128": //it_GRID
                        Grid grid = item.Specific as Grid;
                        try
                        {
                            // Grid rows are checked from 0 to Rows.Count - 1.
                            for (int i = 0; i < grid.Rows.Count; i++)
                            {
                                if (grid.Rows.IsSelected(i))
                                    selectedRows.Add(i);
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(grid);
                        }
                        break;
                }
            }
            finally
            {
                Memory.ReleaseComObject(item, items);
            }

            // Removes duplicates so each row number appears once.
            return selectedRows.Distinct().ToList();
        }

        /// <summary>
        /// Clears the entries named by a chosen menu ID such as "F|mtx|add", together with that
        /// key's stored row, column and form values.
        /// </summary>
        public static void DisposeContextMenu(PMenuEvent menuEvent)
        {
            try
            {
                Dispose(menuEvent.MenuUID);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Passes only the item UID, so Dispose clears that UID's entries on every form type.
        /// </summary>
        public static void DisposeContextMenu(PContextMenuInfo eventInfo)
        {
            try
            {
                Dispose(eventInfo.ItemUID);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Every alias takes the value of Add, 0. Delete follows as 1, and NotApplicable and None
        /// are both 2. Any alias therefore compares equal to Add, and a switch cannot list two
        /// names of one value as separate cases.
        /// </summary>
        public enum ContextMenuEventType
        {
            Add,
            AddNew = Add,
            AddRow = Add,
            NewRow = Add,
            Create = Add,
            Copy = Add,
            Duplicate = Add,
            Delete,
            NotApplicable,
            None = NotApplicable
        }

        /// <summary>
        /// Reads the text after the last '|': "F|mtx|add" gives Add, "F|mtx|del" gives Delete, and
        /// anything else gives NotApplicable. A menu ID without '|' is compared whole, because
        /// LastIndexOf returns -1 and Substring(0) is the full string. The comparison is
        /// case-sensitive.
        /// </summary>
        public static ContextMenuEventType GetContextMenuEventType(PMenuEvent menuEvent)
        {
            try
            {
                try
                {
                    if (menuEvent.MenuUID.Substring(menuEvent.MenuUID.LastIndexOf('|') + 1) == "add")
                        return ContextMenuEventType.Add;
                    else if (menuEvent.MenuUID.Substring(menuEvent.MenuUID.LastIndexOf('|') + 1) == "del")
                        return ContextMenuEventType.Delete;
                    else
                        return ContextMenuEventType.NotApplicable;
                }
                catch (Exception ex)
                {
                    throw new Exception("It was not possible to determine the ContextMenuEventType.", ex);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets all selected rows with current selected row
        /// </summary>
        /// <param name="menuEvent"></param>
        /// <returns>first row is current</returns>
        public static List<int> GetMatrixRowNos(PMenuEvent menuEvent)
        {
            try
            {
                List<int> matrixRowNos = new List<int>();

                try
                {
                    // Keeps everything before the last '|'; for example, "F|mtx|add" becomes
                    // "F|mtx". A menu ID with no '|' makes Substring throw because the length is
                    // -1, and the error surfaces wrapped.
                    string name = menuEvent.MenuUID.Substring(0, menuEvent.MenuUID.LastIndexOf('|'));

                    // Rows are copied into a new list, so callers can change the result without
                    // touching the stored rows. An unknown key gives an empty list.
                    if (contextMenuRowNos.ContainsKey(name))
                        matrixRowNos.AddRange(contextMenuRowNos[name]);
                }
                catch (Exception ex)
                {
                    throw new Exception("Could not get the row number value for specified SAPbouiCOM.MenuEvent object.", ex);
                }

                return matrixRowNos;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the current row; if no row is stored, -1 will be returned
        /// </summary>
        /// <param name="menuEvent"></param>
        /// <returns></returns>
        public static int GetMatrixRowNo(PMenuEvent menuEvent)
        {
            try
            {
                // The result is -1 both before any right-click, when the list is empty, and after
                // a reset, which stores a single -1.
                int matrixRowNo = -1;

                List<int> matrixRowNos = GetMatrixRowNos(menuEvent);
                if (matrixRowNos != null && matrixRowNos.Count > 0)
                    matrixRowNo = matrixRowNos.FirstOrDefault();

                return matrixRowNo;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the column UID stored for the menu's key, or an empty string for an unknown key
        /// or after a reset.
        /// </summary>
        public static string GetMatrixColumnUid(PMenuEvent menuEvent)
        {
            try
            {
                string matrixColumnUid = string.Empty;

                try
                {
                    // Cuts the menu ID back to its "FormType|ItemUID" key, the same way
                    // GetMatrixRowNos does.
                    string name = menuEvent.MenuUID.Substring(0, menuEvent.MenuUID.LastIndexOf('|'));

                    if (contextMenuColumnUids.ContainsKey(name))
                        matrixColumnUid = contextMenuColumnUids[name];
                }
                catch (Exception ex)
                {
                    throw new Exception("Could not get the row number value for specified SAPbouiCOM.MenuEvent object.", ex);
                }

                return matrixColumnUid;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the form UID stored at the right-click, which lets a handler find the form
        /// instance the menu was opened on.
        /// </summary>
        public static string GetMatrixFormUid(PMenuEvent menuEvent)
        {
            try
            {
                string matrixFormUid = string.Empty;

                try
                {
                    string name = menuEvent.MenuUID.Substring(0, menuEvent.MenuUID.LastIndexOf('|'));

                    if (contextMenuFormUids.ContainsKey(name))
                        matrixFormUid = contextMenuFormUids[name];
                }
                catch (Exception ex)
                {
                    throw new Exception("Could not get the form's unique ID value for specified SAPbouiCOM.MenuEvent object.", ex);
                }

                return matrixFormUid;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns matrix unique ID from provided SAPbouiCOM.MenuUIs value
        /// </summary>
        /// <param name="menuEvent">SAPbouiCOM.MenuEvent object to be used while determining matrix unique ID</param>
        /// <returns>If menuEvent object is not proper, string.Empty will be returned</returns>
        /// <remarks></remarks>
        public static string GetMatrixUid(PMenuEvent menuEvent)
        {
            try
            {
                string matrixUid = string.Empty;

                try
                {
                    // Example: "F|mtx|add" gives start 1 and end 5, so Substring(2, 3) returns
                    // "mtx".
                    int start = menuEvent.MenuUID.IndexOf('|');
                    int end = menuEvent.MenuUID.LastIndexOf('|');

                    // With zero or one '|', start equals end and the result stays empty.
                    if (start != end)
                        matrixUid = menuEvent.MenuUID.Substring(start + 1, end - start - 1);
                }
                catch (Exception ex)
                {
                    throw new Exception("Could not get the Matrix's unique ID value for specified SAPbouiCOM.MenuEvent object.", ex);
                }

                return matrixUid;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Adds a new row to the matrix control specified under the specified UDO data object.
        /// </summary>
        /// <param name="menuEvent">Context menu event information to be used while processing</param>
        /// <param name="udoData">UDO data object</param>
        /// <returns></returns>
        public static bool AddRow(PMenuEvent menuEvent, IUDOBean udoData)
        {
            // Copies the form into udoData, asks the child collection named by the matrix UID to
            // add a row at the stored row minus one, then writes udoData back to the form.
            try
            {
                bool isProcessed = false;

                Form form = menuEvent.CurrentForm;

                try
                {
                    // Freezing stops redraws while data moves between form and object. The finally
                    // unfreezes the form even when a step fails.
                    form.Freeze(true);

                    // The matrices are flushed first, so the lines typed and not yet saved are kept.
                    (udoData as UIUDOBean).LoadFromForm(form, true);

                    // udoData must be both a UIUDOBean and a UDOBean; otherwise the calls fail,
                    // and the error surfaces as the wrapped exception below.
                    UDOBean data = (UDOBean)udoData;

                    // Extracts the text between the first and last '|', which is the matrix UID
                    // used as the Childs key. Unlike GetMatrixUid, it has no check that the two
                    // bars differ.
                    string uid = menuEvent.MenuUID.Substring(menuEvent.MenuUID.IndexOf('|') + 1,
                        menuEvent.MenuUID.LastIndexOf('|') - (menuEvent.MenuUID.IndexOf('|') + 1));

                    // Uses the first stored row, which is the right-clicked one.
                    int rowNo = GetMatrixRowNo(menuEvent);

                    // When the stored row equals the child row count, nothing is inserted, yet the
                    // method still returns true. Example: with 5 child rows, row 3 calls
                    // AddRowAtPos(2), while row 5 inserts nothing.
                    if (rowNo != data.Childs[uid].Count)
                    {
                        data.Childs[uid].AddRowAtPos(rowNo - 1);

                        (udoData as UIUDOBean).LoadToForm(form);

                        // A form in add mode stays as it is; any other form is switched to update
                        // mode after the rows change.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }

                    isProcessed = true;
                }
                catch (Exception ex)
                {
                    isProcessed = false;

                    throw new Exception("The row could not be added at specified position", ex);
                }
                finally
                {
                    form.Freeze(false);
                }

                return isProcessed;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Deletes the current row or selected rows of the matrix specified under the specified UDO data object.
        /// </summary>
        /// <param name="menuEvent">Context menu event information to be used while processing</param>
        /// <param name="udoData">UDO data object</param>
        /// <returns></returns>
        /// <remarks>If the matrix control has selected rows, all selected rows will be deleted otherwise current row will be deleted.</remarks>
        public static bool DeleteRow(PMenuEvent menuEvent, IUDOBean udoData)
        {
            try
            {
                // Starts as true. Only a UDOException on a single row turns it false, and the loop
                // continues with the remaining rows.
                bool isProcessed = true;

                Form form = menuEvent.CurrentForm;

                try
                {
                    form.Freeze(true);

                    // The matrices are flushed first, so the lines typed and not yet saved are kept.
                    (udoData as UIUDOBean).LoadFromForm(form, true);

                    UDOBean data = (UDOBean)udoData;

                    string uid = menuEvent.MenuUID.Substring(menuEvent.MenuUID.IndexOf('|') + 1,
                        menuEvent.MenuUID.LastIndexOf('|') - (menuEvent.MenuUID.IndexOf('|') + 1));

                    // Holds every stored row, the clicked one first, so all selected rows are
                    // candidates for deletion.
                    List<int> rowNos = GetMatrixRowNos(menuEvent);
                    bool isDeleted = false;

                    // Buyukten kucuge dogru siralayip sildirme islemini yapiyorum 3,1 kalanlar varsa uyari gelsin
                    foreach (int item in rowNos.OrderByDescending(x => x))
                    {
                        // Skips row 0, the reset value -1, and a row equal to the child count. The
                        // rows run highest first so a deletion does not shift the positions still
                        // to come. Example: rows 2, 5 and 3 with 5 child rows run as 5, 3, 2; row
                        // 5 is skipped, then positions 2 and 1 are deleted.
                        if (item - 1 >= 0 && item != data.Childs[uid].Count)
                        {
                            try
                            {
                                data.Childs[uid].DelRowAtPos(item - 1);
                                isDeleted = true;
                            }
                            catch (UDOException udoExc)
                            {
                                isProcessed = false;

                                // Shows the failure in the status bar instead of stopping, so
                                // later rows are still tried.
                                ConnectionHolder.Application.StatusBar.SetText(udoExc.Message,
                                    BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                            }
                        }
                    }

                    // The form is reloaded and its mode changed only when at least one row was
                    // removed.
                    if (isDeleted)
                    {
                        (udoData as UIUDOBean).LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                catch (Exception ex)
                {
                    isProcessed = false;
                    
                    // Rethrows with the inner message as its own message and keeps the original as
                    // the inner exception.
                    throw new Exception(ex.Message, ex);
                }
                finally
                {
                    form.Freeze(false);
                }

                return isProcessed;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Accepts either a full menu ID ending in "|add" or "|del", or a bare item UID. It removes
        /// the matching entries and resets the stored values of each key found.
        /// </summary>
        private static void Dispose(string menuUid)
        {
            try
            {
                // Entries are looked up and removed under the menu with ID "1280". Each removal is
                // guarded by Exists, so entries that are not present are skipped.
                MenuItem menuItem = ConnectionHolder.Application.Menus.Item("1280");

                if (menuUid.EndsWith("|add") || menuUid.EndsWith("|del"))
                {
                    // A full menu ID gives its key directly. A key that is not in the dictionaries
                    // makes the indexer below throw, and the error is wrapped at the end.
                    string key = menuUid.Substring(0, menuUid.LastIndexOf('|'));

                    if (menuItem.SubMenus.Exists(contextMenuAddUids[key]))
                        menuItem.SubMenus.RemoveEx(contextMenuAddUids[key]);

                    if (menuItem.SubMenus.Exists(contextMenuDelUids[key]))
                        menuItem.SubMenus.RemoveEx(contextMenuDelUids[key]);

                    ResetContextMenuRowNo(key);

                    ResetContextMenuColumn(key);

                    ResetContextMenuForm(key);
                }
                else if (!string.IsNullOrEmpty(menuUid))
                {
                    // Otherwise menuUid is treated as an item UID and matched against every key
                    // ending in "|" plus that UID, across all form types. Example: "mtx" matches
                    // both "F|mtx" and "G|mtx".
                    IEnumerable<string> addUids = from element in contextMenuAddUids where element.Key.EndsWith("|" + menuUid) select element.Value;

                    if (addUids.Count() > 0)
                    {
                        foreach (string addUid in addUids)
                        {
                            if (menuItem.SubMenus.Exists(addUid))
                                menuItem.SubMenus.RemoveEx(addUid);

                            // Removing the "|add" suffix from the menu ID gives back the key whose
                            // stored values are reset.
                            ResetContextMenuRowNo(addUid.Substring(0, addUid.LastIndexOf('|')));

                            ResetContextMenuColumn(addUid.Substring(0, addUid.LastIndexOf('|')));

                            ResetContextMenuForm(addUid.Substring(0, addUid.LastIndexOf('|')));
                        }
                    }

                    // Repeats the removal for the delete entries; the resets run again on the same
                    // keys with the same result.
                    IEnumerable<string> delUids = from element in contextMenuDelUids where element.Key.EndsWith("|" + menuUid) select element.Value;

                    if (delUids.Count() > 0)
                    {
                        foreach (string delUid in delUids)
                        {
                            if (menuItem.SubMenus.Exists(delUid))
                                menuItem.SubMenus.RemoveEx(delUid);

                            ResetContextMenuRowNo(delUid.Substring(0, delUid.LastIndexOf('|')));

                            ResetContextMenuColumn(delUid.Substring(0, delUid.LastIndexOf('|')));

                            ResetContextMenuForm(delUid.Substring(0, delUid.LastIndexOf('|')));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("The Context Menu items could not be deleted.", ex);
            }
        }

        /// <summary>
        /// Storing -1 keeps GetMatrixRowNo returning -1 and makes DeleteRow skip the row, since -1
        /// minus 1 is negative. Unknown keys are ignored.
        /// </summary>
        private static void ResetContextMenuRowNo(string key)
        {
            if (contextMenuRowNos.ContainsKey(key))
                contextMenuRowNos[key] = new List<int>() { -1 };
        }

        /// <summary>
        /// Clears the stored column UID for a known key; unknown keys are ignored.
        /// </summary>
        private static void ResetContextMenuColumn(string key)
        {
            if (contextMenuColumnUids.ContainsKey(key))
                contextMenuColumnUids[key] = string.Empty;
        }

        /// <summary>
        /// Clears the stored form UID for a known key; unknown keys are ignored.
        /// </summary>
        private static void ResetContextMenuForm(string key)
        {
            if (contextMenuFormUids.ContainsKey(key))
                contextMenuFormUids[key] = string.Empty;
        }
    }
}
