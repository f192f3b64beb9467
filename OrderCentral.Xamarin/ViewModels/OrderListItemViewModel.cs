/*
 * Wraps one order row for a bound list and raises PropertyChanged when a displayed value changes.
 * StrQuantity is the editable quantity. It writes parsed values back to the parent OrderRow, so
 * edits in the list change the row itself.
 */
using OrderCentral.Xamarin.Domain.Models.Base;
using OrderCentral.Xamarin.Domain.Models.Order;
using System;
using System.ComponentModel;

namespace OrderCentral.Xamarin.ViewModels
{
    public class OrderListItemViewModel : INotifyPropertyChanged, Interfaces.IItemListItem
    {
        private string _name;
        private string _imagePath;
        private int _quantity;
        private IBaseRow _parentItem;
        private string _barcode;

        public event PropertyChangedEventHandler PropertyChanged;

        public OrderListItemViewModel()
        {
        }
        public OrderListItemViewModel(string name, string imagePath, int quantity, IBaseRow parentItem, string barcode)
        {
            Name = name;
            ImagePath = imagePath;
            // Sets the field directly, so building the view model never writes to the parent row.
            _quantity = quantity;
            ParentItem = parentItem;
            Barcode = barcode;
        }

        public string Name 
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                if(PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Name"));
                }
            }
        }
        public string Barcode
        {
            get
            {
                return _barcode;
            }
            set
            {
                _barcode = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Barcode"));
                }
            }
        }

        public string ImagePath
        {
            get
            {
                return _imagePath;
            }
            set
            {
                _imagePath = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ImagePath"));
                }
            }
        }
        public string StrQuantity
        {
            get
            {
                return Convert.ToString(_quantity);
            }
            set
            {
                // A valid number is stored both here and on the parent OrderRow as a double. For
                // example, "3" sets the row's Quantity to 3.0.
                try
                {
                    int quantity = Int32.Parse(value);
                    _quantity = quantity;
                    ((OrderRow)_parentItem).Quantity = quantity;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("StrQuantity"));
                    }
                }
                catch (Exception ex)
                {
                    // Input that cannot be parsed, such as "abc" or "", throws here. A parent that
                    // is missing or is not an OrderRow also throws. In every such case the shown
                    // quantity becomes 1 and no notification is raised.
                    _quantity = 1;
                }
            }
        }

        public IBaseRow ParentItem
        {
            get
            {
                return _parentItem;
            }
            set
            {
                _parentItem = value;
                if (PropertyChanged != null)
                {
                    // A new parent can mean a new quantity, so the change notification is raised
                    // for StrQuantity.
                    PropertyChanged(this, new PropertyChangedEventArgs("StrQuantity"));
                }
            }
        }
        public string PackageSize 
        {
            get
            {
                if(_parentItem != null && _parentItem is OrderRow)
                {
                    // The format drops trailing zeros and keeps at most two decimals, so 3 gives
                    // "3", 2.5 gives "2.5" and 1.256 gives "1.26". Any parent that is not an
                    // OrderRow gives an empty string.
                    return (_parentItem as OrderRow).Item.PackageSize.ToString("0.##");
                }
                return "";
            }
            set
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("PackageSize"));
                }
            }
        }
        public string Price
        {
            get
            {
                // Always returns an empty string, and assignments to it are ignored.
                return "";
            }
            set 
            {
                
            }
        }
    }
}
