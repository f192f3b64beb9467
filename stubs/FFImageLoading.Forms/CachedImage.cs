/*
 * Stand-in for the FFImageLoading.Forms package (an image loading and caching library, not served
 * by any registry here): a plain Image that shows its Source, or the error placeholder when the
 * source is missing or its file can't be found.
 */
using System.IO;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public static readonly BindableProperty LoadingPlaceholderProperty =
            BindableProperty.Create(nameof(LoadingPlaceholder), typeof(ImageSource), typeof(CachedImage));

        public static readonly BindableProperty ErrorPlaceholderProperty =
            BindableProperty.Create(nameof(ErrorPlaceholder), typeof(ImageSource), typeof(CachedImage), propertyChanged: (b, o, n) => ((CachedImage)b).ShowPlaceholderIfMissing());

        public ImageSource LoadingPlaceholder
        {
            get => (ImageSource)GetValue(LoadingPlaceholderProperty);
            set => SetValue(LoadingPlaceholderProperty, value);
        }

        public ImageSource ErrorPlaceholder
        {
            get => (ImageSource)GetValue(ErrorPlaceholderProperty);
            set => SetValue(ErrorPlaceholderProperty, value);
        }

        public bool DownsampleToViewSize { get; set; }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == SourceProperty.PropertyName)
                ShowPlaceholderIfMissing();
        }

        void ShowPlaceholderIfMissing()
        {
            var missing = Source == null || (Source is FileImageSource file && Path.IsPathRooted(file.File) && !File.Exists(file.File));
            if (missing && ErrorPlaceholder != null && Source != ErrorPlaceholder)
                SetValueFromRenderer(SourceProperty, ErrorPlaceholder); // keeps the Source binding
        }
    }

    public class ImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            return value == null ? null : ImageSource.FromFile(value);
        }
    }
}
