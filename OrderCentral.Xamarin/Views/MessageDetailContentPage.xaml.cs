/*
 * Code-behind for the message card view, which loads its XAML and then brings the close label to
 * the front.
 */
namespace OrderCentral.Xamarin.Views
{
    using global::Xamarin.Forms;
    using global::Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageDetailContentPage : global::Xamarin.Forms.ContentView
    {
        public MessageDetailContentPage()
        {
            this.InitializeComponent();
            // RaiseChild moves the label to the end of the grid's children, so it draws above the
            // others; it needs the fields that InitializeComponent sets.
            this.MainGrid.RaiseChild(this.CloseButton);
        }
    }
}
