/*
 * Replaces the Forms font size of labels on Android with pixel sizes from Android dimension
 * resources. On attach and on every property change, the current Forms FontSize is matched against
 * named application resources. The matching dimension is read in pixels, and the native text size
 * and layout are updated only when that size differs. Labels with no font family, or with a family
 * whose name contains awesome, are left alone. Exceptions during property changes are absorbed,
 * and a disposed-object error is sent as an analytics event.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Microsoft.AppCenter.Analytics;
using OrderCentral.Xamarin.Droid.CustomRenderers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace OrderCentral.Xamarin.Droid.CustomRenderers
{
    class FontFittingLabelRenderer : LabelRenderer
    {
        public FontFittingLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                // A null or Font Awesome font family keeps the Forms size, here and in
                // OnElementPropertyChanged.
                if (Element.FontFamily == null || Element.FontFamily.ToLower().Contains("awesome"))
                {
                    return;
                }

                var fontSize = Element.FontSize;
                // GetDimension turns the dimension resource into pixels for the current screen
                // density, which is why UpdateAndroidFont sets the size in pixel units.
                var androidFontSize = Resources.GetDimension(GetAndroidFontSize(fontSize));

                UpdateAndroidFont(androidFontSize);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Base handling runs first, so every label applies its property changes; the size
                // update below then replaces the Forms font size.
                base.OnElementPropertyChanged(sender, e);

                var fontSize = Element.FontSize;

                if (Element.FontFamily == null || Element.FontFamily.ToLower().Contains("awesome"))
                {
                    return;
                }

                var androidFontSize = Resources.GetDimension(GetAndroidFontSize(fontSize));

                UpdateAndroidFont(androidFontSize);
            }
            catch (System.ObjectDisposedException objEx)
            {
                // A disposed native label is reported with its message and stack trace under the
                // FontFittingDisposed event. Any other exception is ignored and leaves the label
                // as it was.
                var properties = new Dictionary<string, string>
                {
                    {"message", objEx.Message},
                    {"stack", objEx.StackTrace}
                };

                Analytics.TrackEvent("FontFittingDisposed", properties);
            }
            catch (Exception)
            {
            }
        }

        private void UpdateAndroidFont(float androidFontSize)
        {
            // Comparing against the current pixel size means layout is only reset when the size
            // really changes, so repeated property changes with the same size do nothing.
            if (Control.TextSize != androidFontSize)
            {
                // The renderer's own layout params are changed in place and assigned back; when it
                // has none yet, only the text size is set.
                ViewGroup.LayoutParams layoutParams = this.LayoutParameters;

                if (layoutParams != null)
                {
                    layoutParams.Height = -2; //LayoutParams.WrapContent;
                    layoutParams.Width = -1;  //LayoutParams.MatchParent;
                    this.LayoutParameters = layoutParams;
                }

                Control.SetTextSize(ComplexUnitType.Px, androidFontSize);
            }
        }

        /// <summary>
        /// Matches by exact double equality in the order listed and returns a dimension resource
        /// id; when two resources hold the same value, the first wins. For example, a FontSize
        /// equal to the FontProductCellPrice resource gives text_font_size_product_cell_price. A
        /// size that matches none falls back to the menu title dimension.
        /// </summary>
        private int GetAndroidFontSize(double fontSize)
        {
            // Each resource looked up must exist and hold a boxed double for the cast to succeed.
            if (fontSize == (double)global::Xamarin.Forms.Application.Current.Resources["FontMenuTitle"])
            {
                return Resource.Dimension.text_font_size_menu_title;
            }
            else if (fontSize == (double)global::Xamarin.Forms.Application.Current.Resources["FontSettingsMenuTitle"])
            {
                return Resource.Dimension.text_font_size_settings_menu_title;
            }
            else if (fontSize == (double)global::Xamarin.Forms.Application.Current.Resources["FontProductCellTitle"])
            {
                return Resource.Dimension.text_font_size_product_cell_title;
            }
            else if (fontSize == (double)global::Xamarin.Forms.Application.Current.Resources["FontProductCellPrice"])
            {
                return Resource.Dimension.text_font_size_product_cell_price;
            }
            else if (fontSize == (double)global::Xamarin.Forms.Application.Current.Resources["FontProductCardBarcode"])
            {
                return Resource.Dimension.text_font_size_product_card_barcode;
            }
            else if (fontSize == (double)global::Xamarin.Forms.Application.Current.Resources["FontProductCardTitle"])
            {
                return Resource.Dimension.text_font_size_product_card_title;
            }
            else if (fontSize == (double)global::Xamarin.Forms.Application.Current.Resources["FontProductCardSubtitle"])
            {
                return Resource.Dimension.text_font_size_product_card_subtitle;
            }
            else if (fontSize == (double)global::Xamarin.Forms.Application.Current.Resources["FontProductCardQuantityPrice"])
            {
                return Resource.Dimension.text_font_size_product_card_quantity_price;
            }
            else if (fontSize == (double)global::Xamarin.Forms.Application.Current.Resources["FontIconizedButton"])
            {
                return Resource.Dimension.text_font_size_iconized_button;
            }
            else if (fontSize == (double)global::Xamarin.Forms.Application.Current.Resources["FontPageHeaderItems"])
            {
                return Resource.Dimension.text_font_size_page_header_items;
            }
            else if (fontSize == (double)global::Xamarin.Forms.Application.Current.Resources["FontProductCardMedium"])
            {
                return Resource.Dimension.text_font_size_product_card_medium;
            }
            else if (fontSize == (double)global::Xamarin.Forms.Application.Current.Resources["FontProductCardBig"])
            {
                return Resource.Dimension.text_font_size_product_card_big;
            }
            else if (fontSize == (double)global::Xamarin.Forms.Application.Current.Resources["FontProductCardSmall"])
            {
                return Resource.Dimension.text_font_size_product_card_small;
            }
            else
                return Resource.Dimension.text_font_size_menu_title;
        }
    }
}
