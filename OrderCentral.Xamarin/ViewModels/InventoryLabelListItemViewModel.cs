/*
 * Wraps one inventory or label row for display in an item list, exposing its name, barcode, image
 * path, quantity text and price text. Quantity edits made through StrQuantity are parsed and
 * written straight into the wrapped row object, so the changes reach whatever later saves that
 * row. Property-change events are raised by hand in each setter.
 */
using System;
using Xamarin.Forms;
using OrderCentral.Xamarin.Services.Abstractions;
using System.ComponentModel;
using OrderCentral.Xamarin.Domain.Models.Base;
using OrderCentral.Xamarin.Interfaces;

namespace OrderCentral.Xamarin.ViewModels
{

    public class InventoryLabelListItemViewModel : INotifyPropertyChanged, IItemListItem
    {
        public event PropertyChangedEventHandler PropertyChanged;

        string _name;
        string _imagePath;
        double _quantity;
        IBaseRow _parentItem;
        bool _showQuantity;
        string _barcode;

        public InventoryLabelListItemViewModel()
        {
        }

        /// <summary>
        /// Quantity and the show-quantity flag are stored directly, so no change events are raised
        /// for them. showQuantity decides whether NumberOfItems shows a number at all.
        /// </summary>
        public InventoryLabelListItemViewModel(string name, string imagePath, double quantity, IBaseRow parentItem, string barcode, bool showQuantity)
        {
            Name = name;
            ImagePath = imagePath;
            _quantity = quantity;
            ParentItem = parentItem;
            Barcode = barcode;
            _showQuantity = showQuantity;
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                if (PropertyChanged != null)
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Name"));
            }
        }

        public string Barcode
        {
            get { return _barcode; }
            set
            {
                _barcode = value;
                if (PropertyChanged != null)
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Barcode"));
            }
        }

        /// <summary>
        /// Formats the quantity with up to three decimals and no trailing zeros in the current
        /// culture, e.g. 2.5 shows "2.5" and 3 shows "3". It is empty when quantity display is off.
        /// The setter ignores its value and only raises a change so bindings re-read the text.
        /// </summary>
        public string NumberOfItems
        {
            get
            {
                if (_showQuantity)
                {
                    return _quantity.ToString("0.###");
                }
                return "";
            }

            set
            {
                if (PropertyChanged != null)
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs("NumberOfItems"));
            }
        }

        public string ImagePath
        {
            get { return _imagePath; }
            set
            {
                _imagePath = value;
                if (PropertyChanged != null)
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs("ImagePath"));
            }
        }

        public string StrQuantity
        {
            get
            {
                return Convert.ToString(_quantity);
            }

            // Parses with the current culture. On success the value is stored, copied into the
            // parent's Quantity when the parent is a label or inventory row, and a change is
            // raised. Any parse failure, such as null, empty or non-numeric text, sets the stored
            // quantity to 1; the row is left untouched and no change is raised.
            set
            {

                try
                {
                    var numQuantity = Double.Parse(value);
                    _quantity = numQuantity;

                    if (_parentItem is Domain.Models.Label.LabelRow)
                    {
                        (_parentItem as Domain.Models.Label.LabelRow).Quantity = numQuantity;
                    }
                    else if (_parentItem is Domain.Models.Inventory.InventoryRow)
                    {
                        (_parentItem as Domain.Models.Inventory.InventoryRow).Quantity = numQuantity;
                    }

                    if (PropertyChanged != null)
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs("StrQuantity"));
                }
                catch (Exception)
                {
                    _quantity = 1;
                }
            }
        }

        public IBaseRow ParentItem
        {
            get { return _parentItem; }
            // Raises Price rather than ParentItem because Price is the one display value computed
            // from the row.
            set
            {
                _parentItem = value;
                if (PropertyChanged != null)
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Price"));
            }
        }

        /// <summary>
        /// Shows the row's price with two decimals, e.g. 12.5 becomes "12.50". A missing or
        /// negative price, or a parent that is neither an inventory row nor a label row, gives an
        /// empty string. The setter ignores its value and only raises a change.
        /// </summary>
        public string Price
        {
            get
            {
                if(_parentItem is Domain.Models.Inventory.InventoryRow)
                {
                    if(!(_parentItem as Domain.Models.Inventory.InventoryRow).Price.HasValue ||
                       (_parentItem as Domain.Models.Inventory.InventoryRow).Price < 0)
                        return "";
                    return (_parentItem as Domain.Models.Inventory.InventoryRow).Price?.ToString("0.00") ?? "";
                }
                else if(_parentItem is Domain.Models.Label.LabelRow)
                {
                    if(!(_parentItem as Domain.Models.Label.LabelRow).Price.HasValue ||
                      (_parentItem as Domain.Models.Label.LabelRow).Price < 0)
                        return "";
                    return (_parentItem as Domain.Models.Label.LabelRow).Price?.ToString("0.00");
                }
                return "";
            }

            set
            {
                if (PropertyChanged != null)
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Price"));
            }
        }
    }
}
