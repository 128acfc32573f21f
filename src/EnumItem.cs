/*
 * Pairs a display description with a typed value, and names a collection of such pairs, so a combo
 * box can show one and select the other.
 */
using System.Collections.ObjectModel;

namespace ServerSettingsTool
{
    public class EnumItem<T>
    {
        public string Description { get; set; }
        public T EnumValue { get; set; }

        public EnumItem()
        {
        }

        public EnumItem(string description, T enumValue)
        {
            Description = description;
            EnumValue = enumValue;
        }
    }

    public class EnumItemCollection<T> : Collection<EnumItem<T>> { }
}
