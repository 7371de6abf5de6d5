using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Install.View {
    /// <summary>
    /// The update page; its DataContext is a PgUpdateVm.
    /// </summary>
    public partial class PgUpdate : Page {
        public PgUpdate() {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Picks a program's icon out of PgUpdateVm.Icons by its name.
    /// </summary>
    public class IconConverter : IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            var icons = values[0] as Dictionary<string, BitmapSource>;
            var name = values[1] as string;
            if(icons == null || name == null || !icons.TryGetValue(name, out var icon)) return null;
            return icon;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
