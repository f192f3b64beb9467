/*
 * Builds the page from compiled XAML and passes appear and disappear events to the bound view
 * model when it derives from ViewModelBase.
 */
using System;
using OrderCentral.Xamarin.ViewModels;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using OrderCentral.Xamarin.ViewModels.Base;

namespace OrderCentral.Xamarin.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class LabelingRootTabbedPage : TabbedPage
  {
    public LabelingRootTabbedPage()
    {
      try
      {
        InitializeComponent();
      }
      catch (Exception ex)
      {
        // An exception from building the XAML is written out and not rethrown, so the constructor
        // still returns.
        Console.Write(ex.Message);
      }
    }

    protected override void OnAppearing()
    {
      base.OnAppearing();

      // Skipped when the binding context is null or another type.
      if (BindingContext is ViewModelBase viewModelBase)
        viewModelBase.OnPageAppearing();
    }

    protected override void OnDisappearing()
    {
      base.OnDisappearing();

      if (BindingContext is ViewModelBase viewModelBase)
        viewModelBase.OnPageDisappearing();
    }
  }
}
