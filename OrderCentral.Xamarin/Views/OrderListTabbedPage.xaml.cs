/*
 * Remembers which tab was selected when the page disappears, and selects that tab again whenever a
 * "ShowSentTab" message arrives. The index is kept in a static field, so it carries over to later
 * instances of the page. Appearing and disappearing are passed on to a ViewModelBase binding
 * context.
 */
using OrderCentral.Xamarin.Common.Diagnostics;
using OrderCentral.Xamarin.ViewModels.Base;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrderCentral.Xamarin.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OrderListTabbedPage : TabbedPage
	{
		#region Private Fields

		/// <summary>
		/// Static, so every instance shares it; it starts at 0, the first tab.
		/// </summary>
		private static int _lastSelectedTabNumber;

		#endregion Private Fields

		#region Public Constructors

		public OrderListTabbedPage()
		{
			InitializeComponent();

			MessagingCenter.Subscribe<object>(this, "ShowSentTab", (a) =>
			{
				// Changes to CurrentPage go through the main thread because the message may be
				// sent from another thread.
				Device.BeginInvokeOnMainThread(() =>
				{
					if (this.Children.Count >= _lastSelectedTabNumber)
					{
						this.CurrentPage = this.Children[_lastSelectedTabNumber];
					}
				});
			});
		}

		#endregion Public Constructors

		#region Protected Methods

		protected override void OnAppearing()
		{
			base.OnAppearing();

			ViewModelBase vm = BindingContext as ViewModelBase;
			if (vm != null)
			{
				vm.OnPageAppearing();
			}
		}

		private void SetLastTab()
		{
			for (int i = 0; i < this.Children.Count; i++)
			{
				if (this.CurrentPage == this.Children[i])
				{
					// If no child matches CurrentPage, the earlier index is kept.
					_lastSelectedTabNumber = i;
					break;
				}
			}
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			SetLastTab();

			ViewModelBase vm = BindingContext as ViewModelBase;
			if (vm != null)
			{
				vm.OnPageDisappearing();
			}
		}

		#endregion Protected Methods
	}
}
