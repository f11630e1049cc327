using System.Windows;
using System.Windows.Controls;

namespace XAMLIconStudio.View
{
    /// <summary>
    /// Shows a message with the given buttons; ShowDialog gives true for OK or Yes.
    /// </summary>
    public class Ask : Window
    {
        private readonly StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };

        public Ask(FrameworkElement owner, string message, string title, MessageBoxButton button)
        {
            Owner = owner == null ? null : GetWindow(owner);
            Title = title;
            SizeToContent = SizeToContent.WidthAndHeight;
            MaxWidth = 500;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner;

            bool yesNo = button == MessageBoxButton.YesNo || button == MessageBoxButton.YesNoCancel;
            AddButton(yesNo ? "Yes" : "OK", true);
            if (yesNo)
                AddButton("No", false);
            if (button != MessageBoxButton.OK && button != MessageBoxButton.YesNo)
                AddButton("Cancel", false);

            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 10) });
            panel.Children.Add(buttons);
            Content = panel;
        }

        private void AddButton(string text, bool result)
        {
            var b = new Button { Content = text, Width = 75, Margin = new Thickness(5), IsDefault = result, IsCancel = !result };
            b.Click += (s, e) => DialogResult = result;
            buttons.Children.Add(b);
        }
    }
}
