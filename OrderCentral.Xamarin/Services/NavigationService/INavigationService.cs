/*
 * Navigation keyed by view model type rather than by page. It can push a view model with an
 * optional parameter, optionally as the new detail page, show one modally, and trim the back stack
 * or remove a single view model from it.
 */
using OrderCentral.Xamarin.ViewModels.Base;
using System.Threading.Tasks;

namespace OrderCentral.Xamarin.Services.NavigationService
{
    public interface INavigationService
    {
        ViewModelBase PreviousPageViewModel { get; }

        Task NavigateToAsync<TViewModel>(bool setAsNewDetail) where TViewModel : ViewModelBase;
        Task NavigateToAsync<TViewModel>(object parameter, bool setAsNewDetail) where TViewModel : ViewModelBase;
        Task RemoveLastFromBackStackAsync();
        Task RemoveBackStackAsync();
        Task RemoveFromStack<TViewModel>(TViewModel vm);
        Task ModalAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase;
        Task RemoveModalAsyncAndMakeNewDetail<TViewModel>() where TViewModel : ViewModelBase;
    }
}
