/*
 * Hosts a tabbed Gantt screen whose tabs share one GantModel, stored both as DataContext and as
 * Resources["Model"], and builds the heavier views only on first selection of their tab. The
 * constructor creates the model and listens for the resource chart's entity-loading flag; when the
 * first load completes, it rebuilds relations and lock state on the model. The tab
 * SelectionChanged handler switches the model's CurrentState and creates the manufacturing-order
 * grid, planning board or shortage report on demand. Column moves in the order grid are mirrored
 * into the model's column-order list so the order can be restored later. The remaining handlers
 * drive hover date hints, drag enabling and the shortage-login popup.
 */
using CylaLia.Core;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.UI.Translations;
using CylaLia.ProcessForce.Gantt.NEW.Controls.Helpers;
using CylaLia.ProcessForce.Gantt.NEW.Controls.Thumbs;
using CylaLia.ProcessForce.Gantt.NEW.Converters;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Entities;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls
{
    public partial class ProcessForceGant : UserControl
    {
        /// <summary>
        /// Starts true so that a gantTab selection raised while InitializeComponent runs does not
        /// build the grid; the constructor then sets it to false.
        /// </summary>
        private bool loadedGant = true;
        private bool loadedPlanner;
        private bool loadedShortages;
        /// <summary>
        /// Last IsLoadingEntities value seen from rscControl, so the handler reacts only to real
        /// transitions.
        /// </summary>
        private bool IsLoading = false;
        /// <summary>
        /// Set once the first entity load has completed; after that, later loading cycles are
        /// ignored.
        /// </summary>
        public bool WasFirstLoaded;

        public ProcessForceGant()
        {
            TranslationStreamDelegate invoker = GetTranslationResources.TranslationStreamDelegate;
            // Keeps any translation invoker already registered and only fills it when none is set.
            if (CoreConfiguration.Translations.TranslationPathInvoker == null) CoreConfiguration.Translations.TranslationPathInvoker = invoker;
            Translation.LoadMessageTranslations("Default");

            // The model must exist before InitializeComponent so that XAML bindings resolve
            // against it.
            DataContext = new GantModel();
            InitializeComponent();
            loadedGant = false;
            // Handlers read the model through this resource key rather than through DataContext.
            Resources["Model"] = DataContext;
            DependencyPropertyDescriptor.FromProperty(ExtendedResource.IsLoadingEntitiesProperty, typeof(ExtendedResource)).AddValueChanged(rscControl, LoadedEntitiesChaned);
        }

        private void ProcessForceGant_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Runs the post-load setup once, when IsLoadingEntities changes from true to false for the
        /// first time. WaitForPropertyChange is switched off during the rebuild and then back on,
        /// and MarkTasksAsNotChanged runs last, so the rebuild itself leaves tasks unmarked. Any
        /// exception is swallowed, so a failed rebuild leaves WasFirstLoaded false and the next
        /// transition tries again.
        /// </summary>
        private void LoadedEntitiesChaned(object sender, EventArgs e)

        {
            try
            {
                if (WasFirstLoaded == false && rscControl != null && IsLoading != rscControl.IsLoadingEntities)
                {
                    IsLoading = rscControl.IsLoadingEntities;
                    if (IsLoading == false && DataContext != null)
                    {
                        var model = DataContext as GantModel;
                        model.WaitForPropertyChange = false;
                        model.RebuildRelations();
                        model.PropagateLockFreezeFromData();
                        model.MarkTasksAsNotChanged();
                        model.WaitForPropertyChange = true;
                        WasFirstLoaded = true;
                    }
                }
            }
            catch
            {
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            DependencyPropertyDescriptor.FromProperty(System.Windows.FrameworkElement.DataContextProperty, typeof(ProcessForceGant)).AddValueChanged(this, OnDataContestChange);
        }

        /// <summary>
        /// Defers the resource update to ApplicationIdle so it runs after pending binding and
        /// layout work. If DataContext is not a GantModel, Resources["Model"] becomes null.
        /// </summary>
        private void OnDataContestChange(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(delegate ()
            {
                var model = DataContext as GantModel;
                Resources["Model"] = model;
            }), DispatcherPriority.ApplicationIdle);
        }

        internal ExtendedGantt MorControl { get; set; }
        internal ShortageReport ShortageReport { get; set; }

        /// <summary>
        /// SelectionChanged bubbles up from nested selectors such as lists and combo boxes, so only
        /// events raised by tabControl1 itself are handled. The event is then marked handled, and
        /// the case chosen depends on the name of the selected tab.
        /// </summary>
        private void tabControl1_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            var senderTab = (sender as FrameworkElement);
            if (senderTab.Name == "tabControl1" && e.OriginalSource == sender)
            {
                var selectedItem = (sender as TabControl).SelectedItem as TabItem;
                e.Handled = true;
                switch (selectedItem.Name)
                {
                    case "gantTab":
                        if (!loadedGant)
                        {
                            MorControl = new ExtendedGantt();
                            gantGrid.Children.Add(MorControl);
                            // Applies the saved column order as soon as the grid is created,
                            // before it is first shown.
                            InitializeManOrderColumnOrder(MorControl);
                            loadedGant = true;
                        }
                        (Resources["Model"] as GantModel).CurrentState = GantModel.ActiveView.ManufacturingOrders;
                        (Resources["Model"] as GantModel).IsRscPlanningBoardVisible = false;
                        break;

                    case "RscPlannerTab":
                        // The planner is built only once. If the model has no tasks at that
                        // moment, a plain UserControl placeholder is added instead, and because
                        // loadedPlanner becomes true anyway, the placeholder stays for later
                        // visits.
                        if (!loadedPlanner)
                        {
                            UserControl control = new UserControl();
                            if ((Resources["Model"] as GantModel).Tasks != null && (Resources["Model"] as GantModel).Tasks.Any())
                            {
                                control = new ResourcePlanner();
                            }
                            RscPlannerGrd.Children.Clear();
                            RscPlannerGrd.Children.Add(control);
                            var planningModel = new ResourcePlanningModel();
                            planningModel.IsResourceInformationVisible = (Resources["Model"] as GantModel).IsResourceInformationVisible;
                            control.DataContext = planningModel;
                            try
                            {
                                planningModel.Model = Resources["Model"] as GantModel;
                            }
                            catch
                            {
                            }
                            planningModel.SerchPhrase = planningModel.Model.SerchPhase;

                            // Links the two models both ways, so the GantModel can reach the
                            // planning board it opened.
                            planningModel.Model.RscPlanningModel = planningModel; 
                            if (planningModel.Model.Tasks != null && planningModel.Model.Tasks.Count > 0)
                            {
                                try
                                {
                                    // Tries to preselect the resource whose code matches the first
                                    // added item, comparing case-insensitively in the current
                                    // culture; any exception leaves PFResource unset.
                                    if (e.AddedItems.Count > 0)
                                        planningModel.PFResource = planningModel.AllResources.Where(i => i.ResourceCode.Equals((e.AddedItems[0] as Resource).ResourceCode, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                                }
                                catch
                                {
                                }
                            }

                            loadedPlanner = true;
                        }
                        (Resources["Model"] as GantModel).CurrentState = GantModel.ActiveView.ResourcePlanningBoard;
                        (Resources["Model"] as GantModel).IsRscPlanningBoardVisible = true;
                        if (e.AddedItems != null && e.AddedItems.Count > 0 && e.AddedItems[0] is TabItem)
                        {
                            var m = (Resources["Model"] as GantModel).RscPlanningModel;
                            if (m != null)
                            {
                                // Assigning PFResource to itself runs its setter again on every
                                // switch to this tab; what that does is up to
                                // ResourcePlanningModel.
                                m.PFResource = m.PFResource;
                            }
                        }
                        break;

                    case "restab":
                        // The resource chart and its timeline can start collapsed (see
                        // InitializeWithOpenedResourcePlanningBoard) and are revealed on the first
                        // visit to this tab.
                        if (rscControl != null && rscControl.Visibility == Visibility.Collapsed)
                        {
                            rscControl.Visibility = Visibility.Visible;
                            RscTimeline.Visibility = Visibility.Visible;
                        }
                        (Resources["Model"] as GantModel).CurrentState = GantModel.ActiveView.ResourceChart;
                        (Resources["Model"] as GantModel).IsRscPlanningBoardVisible = false;

                        break;

                    case "ShortageReportTab":
                        if (!loadedShortages)
                        {
                            ShortageReport = new ShortageReport();
                            ShortageReportGrd.Children.Add(ShortageReport);
                            loadedShortages = true;
                        }
                        (Resources["Model"] as GantModel).CurrentState = GantModel.ActiveView.ShortageReport;
                        (Resources["Model"] as GantModel).IsRscPlanningBoardVisible = false;
                        break;
                }
            }
            else
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// ManOrdersGridColumnOrders holds, for each display position, the index of the column as
        /// first defined. An empty list becomes the identity order, and a list longer than the
        /// column count is reset to identity. A shorter or equal list is padded with identity
        /// indexes and then applied. Example with columns A,B,C and stored [1,0]: padding gives
        /// [1,0,2], so the grid is rebuilt as B,A,C. Errors are swallowed and leave the grid as it
        /// is.
        /// </summary>
        private void InitializeManOrderColumnOrder(ExtendedGantt morControl)
        {
            try
            {
                GridView gridView = MorControl.View as GridView;
                if (gridView != null)
                {
                    // The handler is attached before the Clear and Add calls below; those raise
                    // Reset and Add events, which the handler ignores because it reacts only to
                    // Move.
                    gridView.Columns.CollectionChanged += MorGridColumnsCollectionChanged;
                }

                var dataModel = Resources["Model"] as GantModel;
                if (dataModel.ManOrdersGridColumnOrders == null || dataModel.ManOrdersGridColumnOrders.Count == 0)
                {
                    dataModel.ManOrdersGridColumnOrders = new List<int>();
                    for (int index = 0; index < gridView.Columns.Count; index++)
                    {
                        dataModel.ManOrdersGridColumnOrders.Add(index);
                    }
                }
                else if (dataModel.ManOrdersGridColumnOrders.Count <= gridView.Columns.Count)
                {
                    for (int index = dataModel.ManOrdersGridColumnOrders.Count; index < gridView.Columns.Count; index++)
                    {
                        dataModel.ManOrdersGridColumnOrders.Add(index);
                    }
                    // The columns are copied out before Clear so that they can be added back by
                    // their original index.
                    var columns = new GridViewColumn[gridView.Columns.Count];
                    for (int index = 0; index < gridView.Columns.Count; index++)
                    {
                        columns[index] = gridView.Columns[index];
                    }
                    gridView.Columns.Clear();
                    for (int index = 0; index < columns.Length; index++)
                    {
                        gridView.Columns.Add(columns[dataModel.ManOrdersGridColumnOrders[index]]);
                    }
                }
                else
                {
                    dataModel.ManOrdersGridColumnOrders.Clear();
                    for (int index = 0; index < gridView.Columns.Count; index++)
                    {
                        dataModel.ManOrdersGridColumnOrders.Add(index);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Keeps the order list aligned with a column the user dragged from OldStartingIndex to
        /// NewStartingIndex. The entries in between shift one place toward the old slot, and the
        /// moved entry lands at the new slot. Example: [0,1,2,3] with a move from 3 to 1 shifts to
        /// [0,1,1,2], then places 3 to give [0,3,1,2].
        /// </summary>
        private void MorGridColumnsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                if (e.Action == NotifyCollectionChangedAction.Move && MorControl != null && MorControl.View is GridView)
                {
                    var dataModel = Resources["Model"] as GantModel;
                    if (dataModel.ManOrdersGridColumnOrders != null)
                    {
                        var oldValue = dataModel.ManOrdersGridColumnOrders[e.OldStartingIndex];
                        if (e.OldStartingIndex > e.NewStartingIndex)
                        {
                            for (int index = e.OldStartingIndex; index > e.NewStartingIndex; index--)
                            {
                                dataModel.ManOrdersGridColumnOrders[index] = dataModel.ManOrdersGridColumnOrders[index - 1];
                            }
                        }
                        else
                        {
                            for (int index = e.OldStartingIndex; index < e.NewStartingIndex; index++)
                            {
                                dataModel.ManOrdersGridColumnOrders[index] = dataModel.ManOrdersGridColumnOrders[index + 1];
                            }
                        }
                        dataModel.ManOrdersGridColumnOrders[e.NewStartingIndex] = oldValue;
                        // Marks the form as changed, setting FormStatus only if it is not already
                        // "Updated".
                        if (dataModel.FormStatus == null ||
                            dataModel.FormStatus.Equals("Updated") == false)
                        {
                            dataModel.FormStatus = "Updated";
                        }
                    }
                }
            }
            catch
            {
            }
        }

        private void TimeScale_Selected_1(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Detaches the handlers added in the constructor and OnApplyTemplate, then empties the
        /// resources. After this, lookups of Resources["Model"] in the remaining handlers return
        /// null.
        /// </summary>
        internal void ClearMemory()
        {
            tabControl1.SelectionChanged -= tabControl1_SelectionChanged_1;
            TimeScale.SelectionChanged -= TimeScale_Selected_1;
            DependencyPropertyDescriptor.FromProperty(FrameworkElement.DataContextProperty, typeof(ProcessForceGant)).RemoveValueChanged(this, OnDataContestChange);
            DependencyPropertyDescriptor.FromProperty(ExtendedResource.IsLoadingEntitiesProperty, typeof(ExtendedResource)).RemoveValueChanged(rscControl, LoadedEntitiesChaned);
            Resources["Model"] = null;
            Resources.Clear();
            Resources.MergedDictionaries.Clear();
        }

        /// <summary>
        /// Time period codes "D", "W" and "M" select day, week and month; any other value,
        /// including null, falls back to day. IsResourceInformationVisible is set before the tab is
        /// selected, because selecting RscPlannerTab raises SelectionChanged, and the new planning
        /// model copies this flag on creation.
        /// </summary>
        internal void InitializeWithOpenedResourcePlanningBoard(bool InitializePlanningBoardFirst, string TimePeriod, bool IsResourceInformationVisible)
        {
            var model = DataContext as GantModel;
            switch (TimePeriod)
            {
                case "D":
                    model.TimeScale = TimeScaleType.Day;
                    break;

                case "W":
                    model.TimeScale = TimeScaleType.Week;
                    break;

                case "M":
                    model.TimeScale = TimeScaleType.Month;
                    break;

                default:
                    model.TimeScale = TimeScaleType.Day;
                    break;
            }
            model.IsResourceInformationVisible = IsResourceInformationVisible;
            if (InitializePlanningBoardFirst == false)
            {
                rscControl.Visibility = Visibility.Visible;
                RscTimeline.Visibility = Visibility.Visible;
            }
            else
            {
                tabControl1.SelectedItem = RscPlannerTab;
            }
        }

        private void ListViewItem_MouseEnter(object sender, MouseEventArgs e)
        {
            var item = sender as ListViewItem;
            if (item != null)
            {
                var task = item.DataContext as TaskItem;
                if (task != null)
                {
                    (DataContext as GantModel).FilterTask.Where(i => i != task).Select(c =>
                    {
                        c.IsSelected = false;
                        return c;
                    }).ToList();
                    task.IsSelected = true;
                    // Shows a hint only when the hovered task lies partly outside the visible
                    // range of the resource chart: a left arrow if it starts before the range,
                    // otherwise a right arrow if it finishes after it. Both branches display the
                    // task's start date, and a task fully in view leaves the hint unchanged.
                    if (rscControl.DisplayedTime > task.Start)
                    {
                        rightArrow.Visibility = Visibility.Collapsed;
                        leftArrow.Visibility = Visibility.Visible;
                        dateBlock.Visibility = Visibility.Visible;
                        dateBlock.Text = task.Start.ToString(DateConverter.DateTimePikcerFormat);
                    }
                    else if (rscControl.DisplayedEndTime < task.Finish)
                    {
                        leftArrow.Visibility = Visibility.Collapsed;
                        rightArrow.Visibility = Visibility.Visible;
                        dateBlock.Visibility = Visibility.Visible;
                        dateBlock.Text = task.Start.ToString(DateConverter.DateTimePikcerFormat);
                    }
                }
            }
        }

        /// <summary>
        /// Resets the rest state: every filtered task is marked selected again and the date hint is
        /// hidden.
        /// </summary>
        private void ListViewItem_MouseLeave(object sender, MouseEventArgs e)
        {
            foreach (var item in (DataContext as GantModel).FilterTask)
            {
                item.IsSelected = true;
            }
            dateBlock.Text = "";
            leftArrow.Visibility = Visibility.Collapsed;
            rightArrow.Visibility = Visibility.Collapsed;
            dateBlock.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Hides the date hint, since after a resize it may no longer match the layout.
        /// </summary>
        private void PopupListView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            dateBlock.Text = "";
            leftArrow.Visibility = Visibility.Collapsed;
            rightArrow.Visibility = Visibility.Collapsed;
            dateBlock.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Turns off dragging of the shortage thumb while the pointer is over this element, and
        /// turns it back on when the pointer leaves.
        /// </summary>
        private void test_MouseEnter(object sender, MouseEventArgs e)
        {
            ShortageThumb.DragEnable = false;
        }

        private void test_MouseLeave(object sender, MouseEventArgs e)
        {
            ShortageThumb.DragEnable = true;
        }

        /// <summary>
        /// Connects only when the shortage manager is not already connected. The credentials are
        /// read from popup fields found by name. On success the popup closes, the user name and
        /// password fields are cleared and the data is loaded; on failure a fixed message is shown.
        /// Any exception, including a missing field, is shown as the error message text.
        /// </summary>
        private void LoginOk(object sender, System.Windows.RoutedEventArgs e)
        {
            var model = DataContext as GantModel;
            try
            {
                ShortageManager manager = model.ShortageManager;
                if (manager.ConnectionStatus != ConnectionStatus.Connected)
                {
                    var sldTextBox = UIHelper.FindChild<TextBox>(this, "SLDTbx");
                    var usernameTextBox = UIHelper.FindChild<TextBox>(this, "UserNameTbx");
                    var passwordTextBox = UIHelper.FindChild<PasswordBox>(this, "PasswordLoginBox");
                    manager.Credentials.UserName = usernameTextBox.Text;
                    manager.Credentials.Password = passwordTextBox.Password;
                    manager.Credentials.SLDAddress = sldTextBox.Text;
                    if (manager.Connect())
                    {
                        model.ShortageManager.IsLoginWindowVisible = false;
                        usernameTextBox.Text = string.Empty;
                        passwordTextBox.Password = string.Empty;
                        model.ShortageManager.LoadData(true);
                    }
                    else
                    {
                        model.ShortageManager.IsErrorLoginWindowVisible = true;
                        model.ShortageManager.ErrorLoginMsg = "Cannot connect, check credentials";
                    }
                }
            }
            catch (Exception excep)
            {
                model.ShortageManager.IsErrorLoginWindowVisible = true;
                model.ShortageManager.ErrorLoginMsg = excep.Message;
            }
        }

        /// <summary>
        /// Clears the user name and password fields and closes the popup without connecting.
        /// </summary>
        private void LoginCancel(object sender, System.Windows.RoutedEventArgs e)
        {
            var model = DataContext as GantModel;
            var usernameTextBox = UIHelper.FindChild<TextBox>(this, "UserNameTbx");
            var passwordTextBox = UIHelper.FindChild<PasswordBox>(this, "PasswordLoginBox");
            usernameTextBox.Text = string.Empty;
            passwordTextBox.Password = string.Empty;
            model.ShortageManager.IsLoginWindowVisible = false;
        }

        /// <summary>
        /// Only opens the login popup; the data itself is loaded by LoginOk after a successful
        /// connection.
        /// </summary>
        private void LoadShortageData(object sender, RoutedEventArgs e)
        {
            var model = DataContext as GantModel;
            model.ShortageManager.IsLoginWindowVisible = true;
        }
    }
}
