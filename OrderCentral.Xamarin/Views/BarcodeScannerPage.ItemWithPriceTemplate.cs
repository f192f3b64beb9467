/*
 * Builds one list row in code: a ViewCell with a delete context action and a grid holding a cached
 * product image, name and barcode labels, and a nested grid with item count and price.
 * LoadDataTemplate creates the controls and binds them to the row's item. FindByName and
 * FindResource walk parentValues in order to find the page reference and the style values, and
 * FindResource falls back to application resources. Both throw KeyNotFoundException when nothing
 * matches, so a missing name or key stops the row from being built.
 */
using System.Collections.Generic;
using OrderCentral.Xamarin.Tools;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace OrderCentral.Xamarin.Views
{
	public partial class BarcodeScannerPage : ContentPage
	{
		private sealed partial class ItemWithPriceTemplate
		{
			private readonly object[] parentValues;

			public ItemWithPriceTemplate(params object[] parentValues)
			{
				this.parentValues = parentValues;
			}

			/// <summary>
			/// Returns the finished ViewCell as object, building a fresh set of controls on every
			/// call.
			/// </summary>
			internal object LoadDataTemplate()
			{
				var deleteMenuItem = new MenuItem
				{
					IsDestructive = true,
					Text = (string)((IMarkupExtension)new TranslateExtension { Text = "Delete" }).ProvideValue(null)
				};
				// The command source is the named page element, so the path goes through its
				// BindingContext to reach DeleteItemCommand, while the "." parameter binding
				// passes the row's own item as the command argument.
				deleteMenuItem.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.DeleteItemCommand", source: FindByName("BarcodeScannerPageName")));
				deleteMenuItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));

				var viewCell = new ViewCell();
				viewCell.ContextActions.Add(deleteMenuItem);

				// The first column is fixed at 60 and the rest is split 53:17. Ignoring spacing, a
				// 410 wide row gives 350 to share: 265 for the text column and 85 for the price
				// column. The thin 2-star rows pad the top and bottom.
				var itemGrid = new Grid
				{
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = new GridLength(60) },
						new ColumnDefinition { Width = new GridLength(53, GridUnitType.Star) },
						new ColumnDefinition { Width = new GridLength(17, GridUnitType.Star) }
					},
					RowDefinitions =
					{
						new RowDefinition { Height = new GridLength(2, GridUnitType.Star) },
						new RowDefinition { Height = new GridLength(35, GridUnitType.Star) },
						new RowDefinition { Height = new GridLength(35, GridUnitType.Star) },
						new RowDefinition { Height = new GridLength(2, GridUnitType.Star) }
					}
				};

				var productImage = new FFImageLoading.Forms.CachedImage();
				// OneTime reads ImagePath only when the binding context is first applied, and
				// later changes to that property are not shown.
				productImage.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, new Binding("ImagePath", BindingMode.OneTime));
				// The same image serves as both the loading and the error placeholder.
				productImage.SetValue(FFImageLoading.Forms.CachedImage.LoadingPlaceholderProperty, new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("MissingItem.png"));
				productImage.SetValue(FFImageLoading.Forms.CachedImage.ErrorPlaceholderProperty, new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("MissingItem.png"));
				Grid.SetColumn(productImage, 0);
				Grid.SetRow(productImage, 1);
				// Spans both middle rows, so the image sits beside the name and barcode.
				Grid.SetRowSpan(productImage, 2);
				itemGrid.Children.Add(productImage);

				var nameLabel = new Label { LineBreakMode = LineBreakMode.TailTruncation };
				Grid.SetColumn(nameLabel, 1);
				Grid.SetRow(nameLabel, 1);
				nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
				// The cast throws if the resource under this key is not a Color.
				nameLabel.TextColor = (Color)FindResource("LightGray");
				nameLabel.FontSize = (double)FindResource("FontProductCellTitle");
				nameLabel.VerticalOptions = LayoutOptions.Center;
				itemGrid.Children.Add(nameLabel);

				var barcodeLabel = new Label();
				Grid.SetColumn(barcodeLabel, 1);
				Grid.SetRow(barcodeLabel, 2);
				barcodeLabel.SetBinding(Label.TextProperty, new Binding("Barcode"));
				barcodeLabel.TextColor = (Color)FindResource("LightGray");
				barcodeLabel.FontSize = (double)FindResource("FontProductCellTitle");
				barcodeLabel.VerticalOptions = LayoutOptions.Center;
				itemGrid.Children.Add(barcodeLabel);

				// Two equal rows: the item count goes on top and the price below.
				var priceGrid = new Grid
				{
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
					},
					RowDefinitions =
					{
						new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
						new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
					}
				};
				// Fills the right column across the same two middle rows as the image.
				Grid.SetColumn(priceGrid, 2);
				Grid.SetRow(priceGrid, 1);
				Grid.SetRowSpan(priceGrid, 2);

				var numberOfItemsLabel = new Label();
				Grid.SetColumn(numberOfItemsLabel, 0);
				Grid.SetRow(numberOfItemsLabel, 0);
				numberOfItemsLabel.SetBinding(Label.TextProperty, new Binding("NumberOfItems"));
				numberOfItemsLabel.TextColor = (Color)FindResource("DarkGray");
				numberOfItemsLabel.FontSize = (double)FindResource("FontProductCellPrice");
				numberOfItemsLabel.VerticalOptions = LayoutOptions.Center;
				priceGrid.Children.Add(numberOfItemsLabel);

				var priceLabel = new Label();
				Grid.SetColumn(priceLabel, 0);
				Grid.SetRow(priceLabel, 1);
				priceLabel.SetBinding(Label.TextProperty, new Binding("Price"));
				priceLabel.TextColor = (Color)FindResource("LightGray");
				priceLabel.FontSize = (double)FindResource("FontProductCellPrice");
				priceLabel.VerticalOptions = LayoutOptions.Center;
				priceGrid.Children.Add(priceLabel);

				itemGrid.Children.Add(priceGrid);
				viewCell.View = itemGrid;
				return viewCell;
			}

			/// <summary>
			/// Returns the first match from the name scopes of parentValues, in order. Entries that
			/// are not BindableObject, or that have no scope, are skipped.
			/// </summary>
			private object FindByName(string name)
			{
				foreach (var value in parentValues)
				{
					var bindable = value as BindableObject;
					if (bindable == null)
						continue;
					var scope = NameScope.GetNameScope(bindable);
					var found = scope?.FindByName(name);
					if (found != null)
						return found;
				}
				throw new KeyNotFoundException($"Can not find the object referenced by `{name}`");
			}

			private object FindResource(string key)
			{
				foreach (var value in parentValues)
				{
					// Only providers whose resources are already created are checked, and the
					// first match wins, so nearer entries override later ones.
					if (value is VisualElement provider && provider.Resources.TryGetValue(key, out var resource))
						return resource;
				}
				// Application resources are consulted last, only when no entry in parentValues has
				// the key.
				var application = Application.Current;
				if (application != null && application.Resources != null && application.Resources.TryGetValue(key, out var applicationResource))
					return applicationResource;
				throw new KeyNotFoundException($"StaticResource not found for key {key}");
			}
		}
	}
}
