/*
 * Builds the enum item collection for an enum T: one item per value, in declaration order, each
 * described by the value's [Description] text, so BindingHelper can fill a combo box with it.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace ServerSettingsTool
{
    internal static class EnumHelper
    {
        /// <summary>
        /// 取得枚举T的每个值及其Description说明
        /// </summary>
        public static EnumItemCollection<T> GetEnumItemCollection<T>() where T : struct
        {
            EnumItemCollection<T> enumItems = new EnumItemCollection<T>();

            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                DescriptionAttribute description = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
                enumItems.Add(new EnumItem<T>(description.Description, (T)field.GetValue(null)));
            }

            return enumItems;
        }
    }
}
