/*
 * Drives screen navigation inside the app's master-detail shell. Each request names a view model
 * type, and reflection finds and creates the matching page. The page is then pushed onto the
 * detail's navigation stack, set as a new detail, or pushed modally, and its view model is
 * initialized with the parameter. Other members remove pages from the stack or read the previous
 * page's view model. Most members assume Application.Current.MainPage is a MasterDetailPage whose
 * Detail is a CustomNavigationView.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using OrderCentral.Xamarin.Common.Extensions;
using OrderCentral.Xamarin.ViewModels.Base;
using OrderCentral.Xamarin.Views;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.Services.NavigationService
{
    public class NavigationService : INavigationService
    {
        public ViewModelBase PreviousPageViewModel
        {
            get
            {
                // Needs the Detail to be a CustomNavigationView holding at least two pages. Index
                // Count - 2 is the page under the top one, so the stack [Home, Cart, Checkout]
                // gives Cart's view model. A BindingContext that isn't a ViewModelBase gives null.
                var mainPage = (MasterDetailPage)Application.Current.MainPage;
                var navigationPage = mainPage.Detail as CustomNavigationView;
                return navigationPage.Navigation.NavigationStack[navigationPage.Navigation.NavigationStack.Count - 2]
                    .BindingContext as ViewModelBase;
            }
        }

        public Task NavigateToAsync<TViewModel>(bool setAsNewDetail) where TViewModel : ViewModelBase
        {
            return InternalNavigateToAsync(typeof(TViewModel), null, setAsNewDetail);
        }

        public Task NavigateToAsync<TViewModel>(object parameter, bool setAsNewDetail) where TViewModel : ViewModelBase
        {
            return InternalNavigateToAsync(typeof(TViewModel), parameter, setAsNewDetail);
        }

        public Task RemoveLastFromBackStackAsync()
        {
            // Pops the current top page of the detail stack. If the main page isn't a RootPage or
            // its Detail isn't a CustomNavigationView, it returns a completed task and nothing
            // changes.
            var mainPage = Application.Current.MainPage as RootPage;

            if (mainPage != null)
            {
                var navigationPage = mainPage.Detail as CustomNavigationView;

                if (navigationPage != null)
                {
                    return navigationPage.Navigation.PopAsync();
                }
            }

            return Task.FromResult(true);
        }

        public Task RemoveBackStackAsync()
        {
            // Works on MainPage itself as the navigation page, not on a detail. If MainPage isn't
            // a CustomNavigationView, nothing is removed.
            var mainPage = Application.Current.MainPage as CustomNavigationView;

            if (mainPage != null)
            {
                // Walks down from the page below the top so that removals don't shift the indexes
                // still to visit. For [A, B, C] it removes B, then A, leaving C.
                for (int i = mainPage.Navigation.NavigationStack.Count - 2; i >= 0; i--)
                {
                    var page = mainPage.Navigation.NavigationStack[i];
                    mainPage.Navigation.RemovePage(page);
                }
            }
            return Task.FromResult(true);
        }

        async Task InternalNavigateToAsync(Type viewModelType, object parameter, bool setAsNewDetailPage)
        {
            Page page = CreatePage(viewModelType, parameter);

            if (!setAsNewDetailPage)
            {
                var navigationPage = (((MasterDetailPage)Application.Current.MainPage).Detail as CustomNavigationView);

                if (navigationPage != null)
                {
                    await navigationPage.PushAsync(page);
                }
            }
            else
            {
                ((MasterDetailPage)(Application.Current.MainPage)).Detail = new CustomNavigationView(page);
            }

            // Runs after the page is pushed or set as the detail. It also runs when the detail
            // isn't a CustomNavigationView and no push happened. The page must already carry a
            // ViewModelBase BindingContext, since nothing here assigns one.
            await (page.BindingContext as ViewModelBase).InitializeAsync(parameter);
        }

        Type GetPageTypeForViewModel(Type viewModelType)
        {
            // The view type name comes from the view model's full name through the two string
            // extensions. It is then qualified with the view model's assembly name, so views must
            // live in that same assembly.
            var viewName = viewModelType.FullName.ReplaceFirstOccurrence("Model", string.Empty)
                .ReplaceLastOccurance("ViewModel", string.Empty);

            var viewModelAssemblyName = viewModelType.GetTypeInfo().Assembly.FullName;
            var viewAssemblyName = string.Format(CultureInfo.InvariantCulture, "{0}, {1}", viewName, viewModelAssemblyName);
            // Type.GetType returns null when no such type exists, and CreatePage turns that null
            // into an exception.
            var viewType = Type.GetType(viewAssemblyName);

            return viewType;
        }

        Page CreatePage(Type viewModelType, object parameter)
        {
            Type pageType = GetPageTypeForViewModel(viewModelType);
            if (pageType == null)
            {
                throw new Exception($"Cannot locate page type for {viewModelType}");
            }

            // Needs a public parameterless constructor. A type that isn't a Page yields null here.
            Page page = Activator.CreateInstance(pageType) as Page;
            return page;
        }

        public Task RemoveFromStack<TViewModel>(TViewModel vm)
        {
            var currentNavigationPage = ((MasterDetailPage)Application.Current.MainPage).Detail as CustomNavigationView;

            if (currentNavigationPage != null)
            {
                // Scans from the bottom and stops before the top page. It removes only the first
                // page whose BindingContext has exactly vm's runtime type, so subclasses don't
                // match. It returns true on removal and false otherwise.
                for (int i = 0; i < currentNavigationPage.Navigation.NavigationStack.Count - 1; i++)
                {
                    var page = currentNavigationPage.Navigation.NavigationStack[i];
                    if (page.BindingContext.GetType() == vm.GetType())
                    {
                        currentNavigationPage.Navigation.RemovePage(page);
                        return Task.FromResult(true);

                    }
                }
            }


            return Task.FromResult(false);
        }


        public async Task ModalAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase
        {
            Page page = CreatePage(typeof(TViewModel), parameter);
            var navigationPage = (((MasterDetailPage)Application.Current.MainPage).Detail as CustomNavigationView);

            if (navigationPage != null)
            {
                // If the Detail isn't a CustomNavigationView, the page is neither shown nor
                // initialized.
                await navigationPage.Navigation.PushModalAsync(page);
                await (page.BindingContext as ViewModelBase).InitializeAsync(parameter);
            }
        }

        public async Task RemoveModalAsyncAndMakeNewDetail<TViewModel>() where TViewModel : ViewModelBase
        {
            // The page is created before any check, so a missing page type throws even when no
            // modal is open.
            Page page = CreatePage(typeof(TViewModel), null);
            var navigationPage = (((MasterDetailPage)Application.Current.MainPage).Detail as CustomNavigationView);

            if (navigationPage != null)
            {
                // The Detail is replaced only when a modal was actually popped. Unlike
                // NavigateToAsync, this path makes no InitializeAsync call on the new page's view
                // model.
                if (navigationPage.Navigation.ModalStack.Count > 0)
                {
                    await navigationPage.Navigation.PopModalAsync();
                    ((MasterDetailPage)(Application.Current.MainPage)).Detail = new CustomNavigationView(page);
                }
            }
        }
    }
}
