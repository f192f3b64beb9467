/*
 * Plain mutable data holder whose properties each read and write one private field, with no
 * validation or change notification, so values changed after binding are not pushed to a bound
 * view.
 */
using Xamarin.Forms;

namespace OrderCentral.Xamarin.Views
{
    public class SettingsMenuItem
    {
        private int _id;
        private string _iconText;
        private string _title;
        private string _additionalText;
        private Color _backgroundColor;

        /// <summary>
        /// Leaves ID at zero and the three text properties null until set.
        /// </summary>
        public SettingsMenuItem() { }

        public int ID { get { return _id; } set { _id = value; } }
        public string IconText { get { return _iconText; } set { _iconText = value; } }
        public string Title { get { return _title; } set { _title = value; } }
        public string AdditionalText { get { return _additionalText; } set { _additionalText = value; } }
        public Color BackgroundColor { get { return _backgroundColor; } set { _backgroundColor = value; } }
    }
}
