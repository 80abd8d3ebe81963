using JALVINO.WMS.Application;
using JALVINO.WMS.Application.Common;
using JALVINO.WMS.Common;
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JALVINO.WMS.Tests
{
    /// <summary>
    /// Each test starts on a new stand-in database, loaded with the schema through UpgradeDb.
    /// </summary>
    public abstract class DatabaseTest
    {
        protected static readonly string SqlFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sql");

        protected DatabaseTest()
        {
            File.Delete("wms-test.db");
            Assert.True(new PubFuncAppService().UpgradeDb(SqlFolder));
        }

        /// <summary>Inserts one row, its values as parameters.</summary>
        protected static void Insert(string table, object row)
        {
            var props = row.GetType().GetProperties();
            DBHelper.ExecuteSql(
                $"INSERT INTO {table} ({string.Join(",", props.Select(p => p.Name))}) VALUES ({string.Join(",", props.Select(p => "@" + p.Name))})",
                props.Select(p => new SqlParameter("@" + p.Name, p.GetValue(row))).ToArray());
        }

        /// <summary>An app key as the clients hold it: the AES IV, then the ciphertext, in Base64.</summary>
        protected static string Encrypt(string text)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = SIConverter.Key;
                aes.GenerateIV();
                var plain = Encoding.UTF8.GetBytes(text);
                using (var encryptor = aes.CreateEncryptor())
                {
                    return Convert.ToBase64String(aes.IV.Concat(encryptor.TransformFinalBlock(plain, 0, plain.Length)).ToArray());
                }
            }
        }
    }
}
