/*
 * Builds display lists from enum types by reflection, for binding to drop-down lists or filling
 * lookups. Each builder walks the enum's public fields and keeps only the named members. It uses
 * the first DescriptionAttribute text as the label, or the member name when there is none. The
 * builders differ only in what they emit as the value: the member name, the integer as a string,
 * or a dictionary key. GetEnumDescriptionByValue goes the other way, from a value string to its
 * label.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Com._welnoza.ClientWeb.Common
{
    /// <summary>
    /// 取Enum的关联文字属性，如Description Attribute
    /// </summary>
    public class EnumHelper
    {
        /// <summary>
        /// 根据Enum类型获取DropDownList可绑定的List，
        /// 其中Text是Enum的Description Attribute对应的文本值，Value是Enum成员的名称
        /// </summary>
        /// <param name="enumType">Enum type</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<SimpleItemList> GetDdlList(Type enumType, bool WithBlank)
        {
            List<SimpleItemList> list = new List<SimpleItemList>();

            if(WithBlank)
            {
                // When requested, the blank entry always comes first in the list.
                list.Add(new SimpleItemList { ItemText = string.Empty, ItemValue = string.Empty });
            }

            FieldInfo[] fieldinfos = enumType.GetFields();
            Object[] objs = null;
            string strText = "";
            foreach (FieldInfo field in fieldinfos)
            {
                // GetFields also returns the enum's value__ instance field, whose type is the
                // underlying integer type. Comparing full type names drops that field and keeps
                // only the named members.
                if (enumType.FullName == field.FieldType.FullName)
                {
                    // Inherited attributes are included, and only the first Description found is
                    // used.
                    objs = field.GetCustomAttributes(typeof(DescriptionAttribute), true);
                    if (objs != null && objs.Length > 0)
                    {
                        strText = ((DescriptionAttribute)objs[0]).Description;
                        list.Add(new SimpleItemList { ItemValue = field.Name, ItemText = strText });
                    }
                    else
                    {
                        // A member with no Description shows its own name as its text.
                        list.Add(new SimpleItemList { ItemValue = field.Name, ItemText = field.Name });
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 根据Enum类型获取DropDownList可绑定的List，
        /// 其中Text是Enum的Description Attribute对应的文本值，Value是Enum成员的Int型数据
        /// </summary>
        /// <param name="enumType">Enum type</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<SimpleItemList> GetDdlListWithIntId(Type enumType, bool WithBlank, string BlankText = "")
        {
            List<SimpleItemList> list = new List<SimpleItemList>();

            if (WithBlank)
            {
                // The blank entry's value stays empty whatever BlankText is, so a caller can tell
                // it apart from every real member.
                list.Add(new SimpleItemList { ItemText = BlankText, ItemValue = string.Empty });
            }

            FieldInfo[] fieldinfos = enumType.GetFields();
            Object[] objs = null;
            string strText = "";
            foreach (FieldInfo field in fieldinfos)
            {
                if (enumType.FullName == field.FieldType.FullName)
                {
                    objs = field.GetCustomAttributes(typeof(DescriptionAttribute), true);
                    if (objs != null && objs.Length > 0)
                    {
                        strText = ((DescriptionAttribute)objs[0]).Description;
                        // GetValue ignores its argument for these static fields. Casting to int
                        // throws InvalidCastException when the enum's underlying type is not int,
                        // for example a long-based enum.
                        list.Add(new SimpleItemList { ItemValue = ((int)field.GetValue(field)).ToString(), ItemText = strText });
                    }
                    else
                    {
                        list.Add(new SimpleItemList { ItemValue = ((int)field.GetValue(field)).ToString(), ItemText = field.Name });
                    }
                }
            }
            return list;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDdlListWithInt(Type enumType, Dictionary<string, string> dic)
        {
            FieldInfo[] fieldinfos = enumType.GetFields();
            Object[] objs = null;
            string strText = "";
            foreach (FieldInfo field in fieldinfos)
            {
                if (enumType.FullName == field.FieldType.FullName)
                {
                    objs = field.GetCustomAttributes(typeof(DescriptionAttribute), true);
                    if (objs != null && objs.Length > 0)
                    {
                        strText = ((DescriptionAttribute)objs[0]).Description;
                        // Dictionary.Add throws ArgumentException when two members share a number
                        // or when the caller's dictionary already holds that key.
                        dic.Add(((int)field.GetValue(field)).ToString(), strText);
                    }
                    else
                    {
                        dic.Add(((int)field.GetValue(field)).ToString(), field.Name);
                    }
                }
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetEnumDescriptionByValue(Type enumType, string value)
        {
            // Enum.Parse accepts a member name or a number string, and throws on null, on empty
            // input or on an unknown name.
            Enum enumValue = Enum.Parse(enumType, value) as Enum;

            // For a number with no named member, ToString gives the digits, GetField returns null
            // and the digits are returned as the text.
            FieldInfo fi = enumValue.GetType().GetField(enumValue.ToString());
            DescriptionAttribute[] attributes = fi == null ? new DescriptionAttribute[0] : (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes.Length > 0)
            {
                // Only the first Description is used. Inherited attributes are not searched here,
                // unlike in the list builders.
                return attributes[0].Description;
            }
            else
            {
                return enumValue.ToString();
            }
        }
    }
}
