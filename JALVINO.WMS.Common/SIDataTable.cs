/*
 * Moves data between DataTable rows and objects by matching column names to public property names
 * through reflection. ToList converts each non-null cell to its property's type under the
 * invariant culture. ToDataTable<T> builds one typed column per property. The JToken overload
 * builds string columns from the union of the JSON member names.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace JALVINO.WMS.Common
{
    /// <summary>
    /// DataTable 与对象列表互转
    /// </summary>
    public static class SIDataTable
    {
        /// <summary>
        /// Columns fill the properties of the same name; DBNull leaves the default.
        /// </summary>
        public static List<T> ToList<T>(this DataTable dt) where T : new()
        {
            // Properties are chosen once per table, not once per row; a property without a
            // matching column is never touched and keeps its default.
            var props = typeof(T).GetProperties().Where(p => p.CanWrite && dt.Columns.Contains(p.Name)).ToArray();
            var list = new List<T>();
            foreach (DataRow row in dt.Rows)
            {
                var item = new T();
                foreach (var p in props)
                {
                    if (row[p.Name] != DBNull.Value)
                    {
                        // A Nullable target converts to its underlying type; for example, the text
                        // "4.5" into a decimal? property becomes 4.5m. Text that cannot convert
                        // makes ChangeType throw.
                        var type = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                        p.SetValue(item, Convert.ChangeType(row[p.Name], type, CultureInfo.InvariantCulture));
                    }
                }
                list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// One column a property.
        /// </summary>
        public static DataTable ToDataTable<T>(this List<T> list)
        {
            var dt = new DataTable(typeof(T).Name);
            var props = typeof(T).GetProperties();
            foreach (var p in props)
            {
                // DataTable columns cannot be Nullable<T>, so an int? property becomes an int
                // column, and nulls go in as DBNull.
                dt.Columns.Add(p.Name, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType);
            }
            // A null list gives a table that has columns but no rows.
            foreach (var item in list ?? new List<T>())
            {
                // Values go in property order, which matches the order in which the columns were
                // just added; null becomes DBNull.
                dt.Rows.Add(props.Select(p => p.GetValue(item) ?? DBNull.Value).ToArray());
            }
            return dt;
        }

        /// <summary>
        /// A JSON array of objects: one column a property name, values as text.
        /// </summary>
        public static DataTable ToDataTable(this List<JToken> list)
        {
            var dt = new DataTable();
            // Every element must be a JObject, or the cast throws. The columns are the distinct
            // member names across all objects in first-seen order, so objects of different shapes
            // share one table of string columns.
            foreach (var name in list.SelectMany(t => ((JObject)t).Properties()).Select(p => p.Name).Distinct())
            {
                dt.Columns.Add(name);
            }
            foreach (JObject obj in list)
            {
                var row = dt.NewRow();
                foreach (var p in obj.Properties())
                {
                    // Members missing from an object leave DBNull in its row; for example,
                    // {"a":1,"b":null} stores "1" and DBNull, and nested objects go in as JSON
                    // text.
                    row[p.Name] = p.Value.Type == JTokenType.Null ? DBNull.Value : (object)p.Value.ToString();
                }
                dt.Rows.Add(row);
            }
            return dt;
        }
    }
}
