using System;
using System.Data;
using System.Reflection;

namespace Jalsano.Framework.Utils
{
    /// <summary>
    /// The text shown for an enum member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class HumanReadableAttribute : Attribute
    {
        public HumanReadableAttribute(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }

    public static class EnumConvertor
    {
        /// <summary>
        /// One row per member in declaration order: "Value" is its number, "Name" the text of its
        /// attribute (the member name when it has none).
        /// </summary>
        public static DataTable ToDataTable(Type enumType, Type attributeType)
        {
            DataTable table = new DataTable();
            table.Columns.Add("Value", typeof(int));
            table.Columns.Add("Name", typeof(string));
            foreach (FieldInfo field in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var attribute = Attribute.GetCustomAttribute(field, attributeType) as HumanReadableAttribute;
                table.Rows.Add(Convert.ToInt32(field.GetValue(null)), attribute != null ? attribute.Text : field.Name);
            }
            return table;
        }
    }
}

namespace Jalsano.Framework.Exceptions
{
}

namespace Jalsano.Framework.ExceptionManagement
{
}
