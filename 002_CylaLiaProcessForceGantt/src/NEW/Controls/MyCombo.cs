using System.Windows.Controls;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls
{
    public class MyCombo : ComboBox
    {
        public MyCombo() : base()
        {
            this.SelectionChanged += MyCombo_SelectionChanged;
        }

        /// <summary>
        /// Handlers added to this combo take its selection changes even though they are marked handled.
        /// </summary>
        public new event SelectionChangedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value, true); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        private void MyCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Handled keeps ordinary handlers on ancestors, such as a containing grid, from
            // reacting to this combo's selection changes.
            e.Handled = true;
        }
    }
}
