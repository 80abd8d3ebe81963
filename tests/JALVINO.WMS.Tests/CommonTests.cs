/*
 * Tests the JALVINO.WMS.Common helpers and the application cache in isolation: DataTable-to-object
 * and object-to-DataTable conversion, decryption of app keys, cache add, get and remove, and the
 * TryStr and TryDec readers. Deriving from DatabaseTest gives each test a freshly upgraded
 * database and the Encrypt helper, but only the decryption test uses anything from the base.
 */
using JALVINO.WMS.Common;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;

namespace JALVINO.WMS.Tests
{
    public class CommonTests : DatabaseTest
    {
        private class Row
        {
            public string name { get; set; }
            public decimal price { get; set; }
            public int? count { get; set; }
            public DateTime date { get; set; }
        }

        [Fact]
        public void ToList_converts_columns_to_property_types_and_DBNull_to_default()
        {
            var dt = new DataTable();
            // Column "NAME" differs in case from the property name, and the assertion still
            // expects it to fill. Values also change type on the way in: double goes to decimal,
            // long to int?, and text to DateTime.
            dt.Columns.Add("NAME");
            dt.Columns.Add("price", typeof(double));
            dt.Columns.Add("count", typeof(long));
            dt.Columns.Add("date");
            dt.Rows.Add("a", 1.5, 3L, "2026-12-01 08:30:00");
            // The second row holds DBNull in every column except price. The expected results are
            // null for the string and the int?, and default(DateTime) for the non-nullable date.
            dt.Rows.Add(DBNull.Value, 2.0, DBNull.Value, DBNull.Value);

            var list = dt.ToList<Row>();

            Assert.Equal("a", list[0].name);
            Assert.Equal(1.5m, list[0].price);
            Assert.Equal(3, list[0].count);
            Assert.Equal(new DateTime(2026, 12, 1, 8, 30, 0), list[0].date);
            Assert.Null(list[1].name);
            Assert.Null(list[1].count);
            Assert.Equal(default(DateTime), list[1].date);
        }

        [Fact]
        public void ToDataTable_makes_a_column_a_property_of_objects_and_of_json()
        {
            var rows = new List<Row> { new Row { name = "a", price = 2m } }.ToDataTable();
            // The property is int?, but the column is expected to be plain int. The null value
            // lands as DBNull.
            Assert.Equal(typeof(int), rows.Columns["count"].DataType);
            Assert.Equal("a", rows.Rows[0]["name"]);
            Assert.Equal(DBNull.Value, rows.Rows[0]["count"]);

            // Columns are expected in first-seen order across all objects; memo appears only in
            // the second object. The number 2 is stored as the text "2". A key that is absent and
            // a JSON null both give DBNull.
            var json = JArray.Parse("[{item_no:'I1',qty:2},{item_no:'I2',memo:null}]").ToList<JToken>().ToDataTable();
            Assert.Equal(new[] { "item_no", "qty", "memo" }, new[] { json.Columns[0].ColumnName, json.Columns[1].ColumnName, json.Columns[2].ColumnName });
            Assert.Equal("2", json.Rows[0]["qty"]);
            Assert.Equal(DBNull.Value, json.Rows[1]["qty"]);
            Assert.Equal(DBNull.Value, json.Rows[1]["memo"]);
        }

        [Fact]
        public void Decrypt_reads_two_ciphertexts_of_one_key_alike_and_refuses_other_text()
        {
            // Encrypt draws a new IV on every call, so one key yields two different ciphertexts
            // that must both decrypt to it.
            string first = Encrypt("key-1"), second = Encrypt("key-1");

            Assert.NotEqual(first, second);
            Assert.Equal("key-1", SIConverter.Decrypt(first));
            Assert.Equal("key-1", SIConverter.Decrypt(second));
            // Text that is not Base64 must raise FormatException. Base64 of 32 bytes that Encrypt
            // did not produce only has to raise some exception, of any type.
            Assert.Throws<FormatException>(() => SIConverter.Decrypt("not a key"));
            Assert.ThrowsAny<Exception>(() => SIConverter.Decrypt(Convert.ToBase64String(new byte[32])));
        }

        [Fact]
        public void Cache_Add_keeps_the_existing_entry_and_Remove_returns_it()
        {
            var cache = new JALVINO.WMS.Application.Cache.Cache();
            // Removing first ensures the test starts with no entry for "k", whatever the cache
            // held before.
            cache.Remove("k");

            // Add returns null for a new key. For an existing key it returns the stored value and
            // keeps it instead of replacing it.
            Assert.Null(cache.Add("k", "first"));
            Assert.Equal("first", cache.Add("k", "second"));
            Assert.Equal("first", cache.Get("k"));
            Assert.Equal("first", cache.Remove("k"));
            // After Remove, the indexer reads null for the key.
            Assert.Null(cache["k"]);
        }

        [Fact]
        public void TryStr_and_TryDec_read_null_and_DBNull_as_empty_and_zero()
        {
            Assert.Equal("", SIString.TryStr(DBNull.Value));
            Assert.Equal(0m, ((object)null).TryDec());
            Assert.Equal(12.5m, "12.5".TryDec());
        }
    }
}
