/*
 * Maps a budget-usage percentage, passed as a boxed decimal, to a traffic-light colour for WPF
 * bindings. Convert checks the binding's target type. It hands Brush and SolidColorBrush targets
 * to ConvertToBrush and Color targets to ConvertToColor. Both private methods repeat the same
 * thresholds and palette, so a change to one must be copied to the other. The conversion runs one
 * way only.
 */
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace HomeFinance.Desktop.Converters
{
    public class BudgetStatusColorConverter : IValueConverter
    {
        /// <summary>
        /// Only exact matches of the three listed types are recognised. Any other target type, such
        /// as object, returns a gray brush without reading the value.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Obsługa zarówno Brush jak i Color dla kompatybilności
            if (targetType == typeof(Brush) || targetType == typeof(SolidColorBrush))
            {
                return ConvertToBrush(value);
            }
            else if (targetType == typeof(Color))
            {
                return ConvertToColor(value);
            }

            return Brushes.Gray;
        }

        private SolidColorBrush ConvertToBrush(object value)
        {
            // Only a boxed decimal matches here. An int, double, string or null percentage skips
            // every threshold and yields gray.
            if (value is decimal percentage)
            {
                // Limits are inclusive: 50 stays green, 75 yellow, 90 orange, and anything above
                // 90 is red.
                if (percentage >= 0 && percentage <= 150)
                {
                    // Thresholds are tested in rising order, so each branch only sees values above
                    // the previous limit. For example, 60 fails <= 50 and passes <= 75, giving
                    // yellow.
                    if (percentage <= 50)
                    {
                        // Zielony - do 50%
                        return new SolidColorBrush(Color.FromRgb(0x27, 0xAE, 0x60));
                    }
                    else if (percentage <= 75)
                    {
                        // Żółty - 50-75%
                        return new SolidColorBrush(Color.FromRgb(0xF1, 0xC4, 0x0F));
                    }
                    else if (percentage <= 90)
                    {
                        // Pomarańczowy - 75-90%
                        return new SolidColorBrush(Color.FromRgb(0xE6, 0x7E, 0x22));
                    }
                    else
                    {
                        // Czerwony - 90%+
                        return new SolidColorBrush(Color.FromRgb(0xE7, 0x4C, 0x3C));
                    }
                }
                else if (percentage < 0)
                {
                    // Ujemny procent - czerwony
                    return new SolidColorBrush(Color.FromRgb(0xE7, 0x4C, 0x3C));
                }
                else
                {
                    // Powyżej 150% - czerwony
                    return new SolidColorBrush(Color.FromRgb(0xE7, 0x4C, 0x3C));
                }
            }

            return Brushes.Gray;
        }

        /// <summary>
        /// Mirrors ConvertToBrush but returns bare Color values. Values out of range, such as -5 or
        /// 200, take the last two branches and come out red, like anything above 90.
        /// </summary>
        private Color ConvertToColor(object value)
        {
            if (value is decimal percentage)
            {
                if (percentage >= 0 && percentage <= 150)
                {
                    if (percentage <= 50)
                    {
                        return Color.FromRgb(0x27, 0xAE, 0x60); // Zielony
                    }
                    else if (percentage <= 75)
                    {
                        return Color.FromRgb(0xF1, 0xC4, 0x0F); // Żółty
                    }
                    else if (percentage <= 90)
                    {
                        return Color.FromRgb(0xE6, 0x7E, 0x22); // Pomarańczowy
                    }
                    else
                    {
                        return Color.FromRgb(0xE7, 0x4C, 0x3C); // Czerwony
                    }
                }
                else if (percentage < 0)
                {
                    return Color.FromRgb(0xE7, 0x4C, 0x3C);
                }
                else
                {
                    return Color.FromRgb(0xE7, 0x4C, 0x3C);
                }
            }

            return Colors.Gray;
        }

        /// <summary>
        /// A colour cannot be turned back into a percentage, so bindings that use this converter
        /// must be one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
