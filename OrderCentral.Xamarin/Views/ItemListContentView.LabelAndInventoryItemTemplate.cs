/*
 * Builds, in code, one list row: a ViewCell with a "Delete" context action and a grid showing an
 * item's image, name, barcode, count and price, all bound to the row's BindingContext.
 * LoadDataTemplate creates each control and takes colours and font sizes from FindResource. It
 * resolves the delete command's source through FindByName. Both helpers search the given parents
 * first, innermost first, then the parentValues sequence.
 */
using System.Collections.Generic;
using System.Linq;
using FFImageLoading.Forms;
using OrderCentral.Xamarin.Tools;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace OrderCentral.Xamarin.Views
{
	public partial class ItemListContentView : ContentView
	{
		private sealed partial class LabelAndInventoryItemTemplate
		{
			private readonly object[] parentValues;

			public LabelAndInventoryItemTemplate(params object[] parentValues)
			{
				this.parentValues = parentValues;
			}

			internal object LoadDataTemplate()
			{
				var viewCell = new ViewCell();
				// The cell gets its own fresh, empty name scope, so the "PageBody" lookup below
				// falls through to parentValues.
				NameScope.SetNameScope(viewCell, new NameScope());

				var menuItemDelete = new MenuItem { IsDestructive = true };
				menuItemDelete.Text = (string)((IMarkupExtension)new TranslateExtension { Text = "Delete" }).ProvideValue(null);
				// The command comes from PageBody's BindingContext rather than from the row's
				// item, because the item itself has no DeleteItemCommand.
				menuItemDelete.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.DeleteItemCommand", source: FindByName("PageBody", menuItemDelete, viewCell)));
				// The "." path passes the row's own bound item as the command parameter, so the
				// command knows which item to delete.
				menuItemDelete.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
				viewCell.ContextActions.Add(menuItemDelete);

				var grid = new Grid();
				// One fixed 60-unit column, then the rest split 53:17; for example, 360 units wide
				// leaves 300, giving about 227 and 73.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(53, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(17, GridUnitType.Star) });
				// Four rows in a 2:35:35:2 ratio; each middle row gets 35/74 of the height and
				// each outer row gets 2/74.
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35, GridUnitType.Star) });
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35, GridUnitType.Star) });
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });

				var placeholderConverter = new global::FFImageLoading.Forms.ImageSourceConverter();
				var itemImage = new CachedImage();
				// OneTime binding sets the source when the binding context is applied; later
				// changes to ImagePath on the same item are not shown.
				itemImage.SetBinding(CachedImage.SourceProperty, new Binding("ImagePath", BindingMode.OneTime));
				// The same image serves as both the loading placeholder and the error placeholder.
				itemImage.SetValue(CachedImage.LoadingPlaceholderProperty, placeholderConverter.ConvertFromInvariantString("MissingItem.png"));
				itemImage.SetValue(CachedImage.ErrorPlaceholderProperty, placeholderConverter.ConvertFromInvariantString("MissingItem.png"));
				Grid.SetColumn(itemImage, 0);
				Grid.SetRow(itemImage, 1);
				Grid.SetRowSpan(itemImage, 2);
				grid.Children.Add(itemImage);

				var nameLabel = new Label { LineBreakMode = LineBreakMode.TailTruncation };
				Grid.SetColumn(nameLabel, 1);
				Grid.SetRow(nameLabel, 1);
				nameLabel.SetBinding(Label.TextProperty, "Name");
				// The cast throws InvalidCastException if the resource holds another type; the
				// lookup throws if the key is found nowhere.
				nameLabel.TextColor = (Color)FindResource("LightGray", nameLabel, grid, viewCell);
				nameLabel.FontSize = (double)FindResource("FontProductCellTitle", nameLabel, grid, viewCell);
				nameLabel.VerticalOptions = LayoutOptions.Center;
				grid.Children.Add(nameLabel);

				var barcodeLabel = new Label();
				Grid.SetColumn(barcodeLabel, 1);
				Grid.SetRow(barcodeLabel, 2);
				barcodeLabel.SetBinding(Label.TextProperty, "Barcode");
				barcodeLabel.TextColor = (Color)FindResource("LightGray", barcodeLabel, grid, viewCell);
				barcodeLabel.FontSize = (double)FindResource("FontProductCellTitle", barcodeLabel, grid, viewCell);
				barcodeLabel.VerticalOptions = LayoutOptions.Center;
				grid.Children.Add(barcodeLabel);

				// A nested grid spans both middle rows of the last column and splits them evenly
				// between count and price.
				var detailsGrid = new Grid();
				Grid.SetColumn(detailsGrid, 2);
				Grid.SetRow(detailsGrid, 1);
				Grid.SetRowSpan(detailsGrid, 2);
				detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
				detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

				var countLabel = new Label();
				Grid.SetColumn(countLabel, 0);
				Grid.SetRow(countLabel, 0);
				countLabel.SetBinding(Label.TextProperty, "NumberOfItems");
				countLabel.TextColor = (Color)FindResource("DarkGray", countLabel, detailsGrid, grid, viewCell);
				countLabel.FontSize = (double)FindResource("FontPageHeaderItems", countLabel, detailsGrid, grid, viewCell);
				countLabel.VerticalOptions = LayoutOptions.Center;
				detailsGrid.Children.Add(countLabel);

				var priceLabel = new Label();
				Grid.SetColumn(priceLabel, 0);
				Grid.SetRow(priceLabel, 1);
				priceLabel.SetBinding(Label.TextProperty, "Price");
				priceLabel.TextColor = (Color)FindResource("LightGray", priceLabel, detailsGrid, grid, viewCell);
				priceLabel.FontSize = (double)FindResource("FontProductCellPrice", priceLabel, detailsGrid, grid, viewCell);
				priceLabel.VerticalOptions = LayoutOptions.Center;
				detailsGrid.Children.Add(priceLabel);

				grid.Children.Add(detailsGrid);
				viewCell.View = grid;
				return viewCell;
			}

			/// <summary>
			/// Returns the first match, checking each parent's Resources if it is a VisualElement,
			/// or the parent itself if it is a ResourceDictionary. After the parents it checks
			/// parentValues, then application resources, and throws KeyNotFoundException if the key
			/// is still not found.
			/// </summary>
			private object FindResource(string key, params object[] parents)
			{
				foreach (var parent in parents.Concat(parentValues))
				{
					if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var elementValue))
						return elementValue;
					if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out var dictionaryValue))
						return dictionaryValue;
				}
				if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var applicationValue))
					return applicationValue;
				throw new KeyNotFoundException($"StaticResource not found for key {key}");
			}

			/// <summary>
			/// Returns the first non-null match from the name scopes of the parents, then of
			/// parentValues; objects that are not BindableObject, or that have no scope, are
			/// skipped.
			/// </summary>
			private object FindByName(string name, params object[] parents)
			{
				foreach (var parent in parents.Concat(parentValues))
				{
					if (parent is BindableObject bindable)
					{
						var value = NameScope.GetNameScope(bindable)?.FindByName(name);
						if (value != null)
							return value;
					}
				}
				// Throwing here means a row cannot be built unless some scope in the search holds
				// the name.
				throw new KeyNotFoundException($"Can not find the object referenced by `{name}`");
			}
		}
	}
}
