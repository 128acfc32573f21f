/*
 * Fills a combo box with the items of the enum item collection for T, showing each item's
 * Description and returning its EnumValue as SelectedValue.
 */
using System.Windows.Controls;

namespace ServerSettingsTool
{
    internal static class BindingHelper
    {
        public static void Binding<T>(ComboBox comboBox) where T : struct
        {
            comboBox.DisplayMemberPath = nameof(EnumItem<T>.Description);
            comboBox.SelectedValuePath = nameof(EnumItem<T>.EnumValue);

            EnumItemCollection<T> enumItems = EnumHelper.GetEnumItemCollection<T>();

            comboBox.ItemsSource = enumItems;
        }
    }
}
