/*
 * The app's container (TinyIoC). The shared services, repositories and the REST client are
 * registered here; the platform registers its own (logger, database, device) before the App is
 * built. AutoWireViewModel gives a view the view model of the same name as its BindingContext.
 */
using System;
using System.Globalization;
using System.Reflection;
using OrderCentral.Xamarin.BusinessLogic;
using OrderCentral.Xamarin.DataAccess.Abstractions;
using OrderCentral.Xamarin.DataAccess.Implementations;
using OrderCentral.Xamarin.Interfaces;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.Services.DialogService;
using OrderCentral.Xamarin.Services.Implementations;
using OrderCentral.Xamarin.Services.NavigationService;
using TinyIoC;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.ViewModels.Base
{
    /// <summary>
    /// The container lives in a static field. The static constructor registers the shared services
    /// once, before the first Register or Resolve call on this class runs, so the platform's own
    /// registrations are added alongside these.
    /// </summary>
    public static class ViewModelLocator
    {
        static readonly TinyIoCContainer container = new TinyIoCContainer();

        public static readonly BindableProperty AutoWireViewModelProperty =
            BindableProperty.CreateAttached("AutoWireViewModel", typeof(bool), typeof(ViewModelLocator), default(bool), propertyChanged: OnAutoWireViewModelChanged);

        static ViewModelLocator()
        {
            container.Register<IDialogService, DialogService>();
            container.Register<INavigationService, NavigationService>();
            container.Register<IRestRepository, RestRepository>();
            // An open generic registration: a request for IRepository<A, B> is served by
            // Repository<A, B> with the same type arguments. AsMultiInstance makes every Resolve
            // return a new repository.
            container.Register(typeof(IRepository<,>), typeof(Repository<,>)).AsMultiInstance();
            container.Register<IExtendedItemRepository, ExtendedItemRepository>();
            container.Register<IDeliveryMessageRepository, DeliveryMessageRepository>();
            container.Register<IOrderConfirmationRepository, OrderConfirmationRepository>();
            container.Register<IInventoryConfirmationRepository, InventoryConfirmationRepository>();
            container.Register<IFileSystem, FileSystem>();
            container.Register<ISettingsService, SettingsService>();
            container.Register<IClientSettingsService, ClientSettingsService>();
            container.Register<IModuleService, ModuleService>();
            container.Register<IItemService, ItemService>();
            container.Register<IItemImageService, ItemImageService>();
            container.Register<IOrderService, OrderService>();
            container.Register<IOrderTemplateService, OrderTemplateService>();
            container.Register<IInventoryService, InventoryService>();
            container.Register<ILabelService, LabelService>();
            container.Register<ILoginService, LoginService>();
            container.Register<IUpdateService, UpdateService>();
            container.Register<IDeliveryMessageService, DeliveryMessageService>();
            container.Register<IMessageService, MessageService>();
            container.Register<IMessageHandler, MessageHandler>();
            container.Register<IBarcodeScannerHandler, BarcodeScannerHandler>();
        }

        public static bool GetAutoWireViewModel(BindableObject bindable)
        {
            return (bool)bindable.GetValue(AutoWireViewModelProperty);
        }

        public static void SetAutoWireViewModel(BindableObject bindable, bool value)
        {
            bindable.SetValue(AutoWireViewModelProperty, value);
        }

        /// <summary>
        /// The explicit AsSingleton means every Resolve of TInterface returns the same instance of
        /// T.
        /// </summary>
        public static void Register<TInterface, T>() where TInterface : class where T : class, TInterface
        {
            container.Register<TInterface, T>().AsSingleton();
        }

        /// <summary>
        /// TinyIoC builds constructor parameters from the container. This is how a view model such
        /// as BarcodeScannerPageViewModel receives its IBarcodeScannerHandler.
        /// </summary>
        public static T Resolve<T>() where T : class
        {
            return container.Resolve<T>();
        }

        /// <summary>
        /// Acts only when the property is set to true on an Element; setting it to false, or
        /// setting it on a non-Element, leaves the BindingContext as it is.
        /// </summary>
        static void OnAutoWireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as Element;
            if (view == null || !(bool)newValue)
            {
                return;
            }

            // OrderCentral.Xamarin.Views.SearchPage → OrderCentral.Xamarin.ViewModels.SearchPageViewModel
            var viewType = view.GetType();
            // Every ".Views." in the full name is replaced. The view's assembly name is appended
            // so that Type.GetType searches that assembly rather than only the calling one.
            var viewModelName = string.Format(CultureInfo.InvariantCulture, "{0}ViewModel, {1}",
                viewType.FullName.Replace(".Views.", ".ViewModels."), viewType.GetTypeInfo().Assembly.FullName);
            var viewModelType = Type.GetType(viewModelName);
            // If no type of that name exists, the view keeps its existing BindingContext and no
            // error is raised.
            if (viewModelType != null)
            {
                view.BindingContext = container.Resolve(viewModelType);
            }
        }
    }
}
