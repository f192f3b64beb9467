/*
 * Base of the view models: property-change notification by expression, a busy flag for the
 * activity indicators, the dialog and navigation services, and the page life-cycle hooks that the
 * views and NavigationService call.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using OrderCentral.Xamarin.Services.DialogService;
using OrderCentral.Xamarin.Services.NavigationService;

namespace OrderCentral.Xamarin.ViewModels.Base
{
    /// <summary>
    /// The dialog and navigation services are resolved from ViewModelLocator's container in the
    /// constructor, so derived view models get them without constructor parameters. Setting IsBusy
    /// always raises the change notification, even when the value is unchanged.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        protected readonly IDialogService DialogService;
        protected readonly INavigationService NavigationService;
        private bool isBusy;

        protected ViewModelBase()
        {
            DialogService = ViewModelLocator.Resolve<IDialogService>();
            NavigationService = ViewModelLocator.Resolve<INavigationService>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsBusy
        {
            get => isBusy;
            set
            {
                isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        /// <summary>
        /// Receives the navigation data for the page. The default implementation ignores it and
        /// completes at once.
        /// </summary>
        public virtual Task InitializeAsync(object navigationData) => Task.CompletedTask;

        public virtual void OnPageAppearing()
        {
        }

        public virtual void OnPageDisappearing()
        {
        }

        /// <summary>
        /// Takes the member name from a lambda, so () =&gt; Text raises "Text". A lambda whose body
        /// is not a plain member access makes the cast to MemberExpression throw
        /// InvalidCastException.
        /// </summary>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> property) =>
            RaisePropertyChanged(((MemberExpression)property.Body).Member.Name);

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
