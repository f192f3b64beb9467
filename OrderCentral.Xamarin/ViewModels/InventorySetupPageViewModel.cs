/*
 * Collects a name and a person name for a new stock count, then creates it and moves on to the
 * count page. Validation runs from the two name setters, and only when a value actually changes.
 * It updates the hint text and icon and turns the create button on or off. The button colour is
 * computed from IsCreatingEnabled each time it is read. Tapping the button creates the count
 * through the service, opens it, and then removes this setup page from the navigation stack.
 */
using System.Windows.Input;

using Xamarin.Forms;

using OrderCentral.Xamarin.Domain.Models.Inventory;
using OrderCentral.Xamarin.Resources;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.ViewModels.Base;

namespace OrderCentral.Xamarin.ViewModels
{
    class InventorySetupPageViewModel : ViewModelBase
    {
        private readonly IInventoryService _inventoryService;

        bool _isCreatingEnabled;
        string _inventoryName = "";
        string _inventoryPersonName = "";
        /// <summary>
        /// Starts in the same state that ValidateInput gives for empty names, since both names
        /// start empty.
        /// </summary>
        string _bottomText = Localization.InventoryDataNotCompleted;
        string _bottomIcon = "\uf06a";

        #region Properties
        public ICommand IconizedButtonTapped { get; protected set; }

        public string Text
        {
            get
            {
                return Localization.CreateNew;
            }
        }
        public string Icon
        {
            get
            {
                return "\uf055";
            }
        }
        /// <summary>
        /// The getter works the colour out from IsCreatingEnabled. The setter ignores its value and
        /// only raises the change notification, so bound views read the getter again.
        /// </summary>
        public Color ButtonColor
        {
            get
            {
                if (IsCreatingEnabled == false)
                    return (Color)Application.Current.Resources["DarkGray"];

                return (Color)Application.Current.Resources["Blue"];
            }

            set
            {
                this.RaisePropertyChanged(() => ButtonColor);
            }
        }

        public bool IsCreatingEnabled
        {
            get
            {
                return _isCreatingEnabled;
            }
            set
            {
                _isCreatingEnabled = value;
                this.RaisePropertyChanged(() => IsCreatingEnabled);
            }
        }

        public string InventoryName
        {
            get
            {
                return _inventoryName;
            }
            set
            {
                // The equality check skips the notification and validation when a binding writes
                // back the value it already holds.
                if (_inventoryName != value)
                {
                    _inventoryName = value;
                    this.RaisePropertyChanged(() => InventoryName);
                    ValidateInput();
                }
            }
        }

        public string InventoryPersonName
        {
            get { return _inventoryPersonName; }
            set
            {
                if(_inventoryPersonName != value)
                {
                    _inventoryPersonName = value;
                    this.RaisePropertyChanged(() => InventoryPersonName);
                    ValidateInput();
                }
            }
        }
        #endregion

        /// <summary>
        /// Applies two separate rules. The hint shows while either field is empty. The button turns
        /// on as soon as the count name is non-empty, even with no person name. For example, name
        /// "Shelf A" with an empty person name enables the button but still shows the hint.
        /// </summary>
        private void ValidateInput()
        {
            if(string.IsNullOrEmpty(_inventoryName) || string.IsNullOrEmpty(_inventoryPersonName))
            {
                BottomText = Localization.InventoryDataNotCompleted;
                BottomIcon = "\uf06a";
            }
            else
            {
                BottomText = "";
                BottomIcon = "";
            }

            if (string.IsNullOrEmpty(_inventoryName))
            {
                IsCreatingEnabled = false;
                // The assigned colour is discarded by the setter; the assignment only triggers the
                // notification so the getter is read again.
                ButtonColor = Color.DarkGray;
            }
            else 
            { 
                IsCreatingEnabled = true;
                ButtonColor = Color.DarkGray;
            }
        }

        public string BottomText
        {
            get { return _bottomText; }
            set
            {
                _bottomText = value;
                this.RaisePropertyChanged(() => BottomText);
            }
        }

        public string BottomIcon
        {
            get { return _bottomIcon; }
            set
            {
                _bottomIcon = value;
                this.RaisePropertyChanged(() => BottomIcon);
            }
        }

        public InventorySetupPageViewModel(IInventoryService inventoryService)
        {
            _inventoryService = inventoryService;
            IconizedButtonTapped = new Command(ButtonTapped);
        }

        /// <summary>
        /// CreateInventory returns a repository result, whose Result is the new count. The setup
        /// page is removed only after the count page is pushed, so it does not stay beneath it on
        /// the stack.
        /// </summary>
        private async void ButtonTapped()
        {
            Inventory inventory = _inventoryService.CreateInventory(InventoryName, InventoryPersonName).Result;

            await NavigationService.NavigateToAsync<InventoryPageViewModel>(inventory, false);
            await NavigationService.RemoveFromStack<InventorySetupPageViewModel>(this);
        }
    }
}
