/*
 * Seeds an item, a sheet master and one detail line into the service's database file under keys
 * unique to the run. It then calls ExportPdf over HTTP and decodes the JSON-wrapped Base64 answer.
 * Finally it extracts the PDF's text with pdftotext and checks that it holds the sheet header and
 * the item name.
 */
using Newtonsoft.Json;
using SqlServerStandIn;
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using Xunit;

namespace JALVINO.WMS.Tests
{
    /// <summary>
    /// Goes through the service that test.sh starts (WMS_SERVICE_URL), on the database file under its app folder.
    /// </summary>
    public class ExportPdfTests
    {
        /// <summary>
        /// Goes five levels up from the test output folder, then into the WebApi project.
        /// </summary>
        private static readonly string App = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../JALVINO.WMS.WebApi"));

        [Fact]
        public void ExportPdf_returns_the_sheets_page_as_a_pdf()
        {
            // Ticks make the item and sheet numbers unique per run, so the inserts do not collide
            // with rows left by earlier runs.
            var itemNo = DateTime.Now.Ticks.ToString();
            var sheetNo = "PDF" + itemNo;
            using (DbConnection conn = SqlServerStandInFactory.Instance.CreateConnection())
            {
                // This is the same wms.db file the service reads, so the seeded rows are visible
                // to the request below.
                conn.ConnectionString = "Data Source=" + Path.Combine(App, "App_Data", "wms.db");
                conn.Open();
                foreach (var sql in new[] {
                    "INSERT INTO t_item (item_no, item_name) VALUES (@item_no, @item_name)",
                    "INSERT INTO t_sheet_master (sheet_no, trans, branch_no) VALUES (@sheet_no, 10, 'B1')",
                    "INSERT INTO t_sheet_detail (sheet_no, item_no, sale_price, real_qty) VALUES (@sheet_no, @item_no, 4.5, 2)" })
                {
                    var cmd = conn.CreateCommand();
                    cmd.CommandText = sql;
                    // Each statement gets all three parameters, even the ones it doesn't use. The
                    // array is rebuilt per command because a SqlParameter can belong to only one
                    // command.
                    cmd.Parameters.AddRange(new[] { new SqlParameter("@sheet_no", sheetNo), new SqlParameter("@item_no", itemNo), new SqlParameter("@item_name", "Pear") });
                    cmd.ExecuteNonQuery();
                }
            }

            // The body is a JSON string; the assertions below expect trans_no, sheet_no and
            // oper_id to reappear in the PDF text.
            var answer = new WebClient().DownloadString(Environment.GetEnvironmentVariable("WMS_SERVICE_URL") + "/api/PricePrint/ExportPdf?trans_no=PI&sheet_no=" + sheetNo + "&oper_id=7&print_time=now");
            // DeserializeObject<string> removes the JSON quotes and escapes before the Base64
            // decode.
            var pdf = Convert.FromBase64String(JsonConvert.DeserializeObject<string>(answer));
            // Every PDF file begins with the bytes %PDF.
            Assert.Equal("%PDF", Encoding.ASCII.GetString(pdf, 0, 4));

            var file = Path.GetTempFileName();
            File.WriteAllBytes(file, pdf);
            // The "-" output argument makes pdftotext write to stdout, which is read whole; the
            // tool must be on PATH.
            var pdftotext = Process.Start(new ProcessStartInfo("pdftotext", file + " -") { RedirectStandardOutput = true, UseShellExecute = false });
            var text = pdftotext.StandardOutput.ReadToEnd();
            // Expects the header tokens separated by single spaces, as in "PI PDF<ticks> 7".
            Assert.Contains("PI " + sheetNo + " 7", text);
            Assert.Contains("Pear", text);
        }
    }
}
