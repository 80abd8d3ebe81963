/*
 * Drives PricePrintController actions directly with JObject bodies and checks the success, data
 * and message of each response against a database seeded per test. The constructor seeds the
 * following. Two branches, B1 and B2. Item I1, active, priced 5, with a B1 plan price of 4.5 for
 * December 2026. Item I2, eliminated, with a B1 plan price of 2.5 for November 2026. A barcode for
 * each item. Approved sheet PI0001 in B1 with lines for both items, and unapproved sheet PI0002 in
 * B2. Individual tests add app, setting, supplier and print-job rows as they need them.
 */
using JALVINO.WMS.Application;
using JALVINO.WMS.WebApi;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Web;
using Xunit;

namespace JALVINO.WMS.Tests
{
    public class PricePrintControllerTests : DatabaseTest
    {
        private readonly PricePrintController _controller;

        /// <summary>The controller is made after the base class has opened the database: it touches HttpRuntime.</summary>
        public PricePrintControllerTests()
        {
            _controller = new PricePrintController();
            Insert("t_branch", new { branch_no = "B1", branch_name = "Main", branch_clsno = "C" });
            Insert("t_branch", new { branch_no = "B2", branch_name = "North", branch_clsno = "D" });
            // The build_date of 2026-12-10 is the date QueryNewItems matches later. I2 is built on
            // 2026-01-01 and carries is_eliminate "1", which the item queries filter on.
            Insert("t_item", new { item_no = "I1", item_name = "Apple", item_clsno = "01", item_brand = "BR1", main_supcust = "S1", sale_price = 5m, build_date = "2026-12-10 00:00:00" });
            Insert("t_item", new { item_no = "I2", item_name = "Cola", item_clsno = "02", sale_price = 3m, is_eliminate = "1", build_date = "2026-01-01 00:00:00" });
            Insert("t_item_barcode", new { item_barcode = "690001", item_no = "I1", code_type = "EAN13" });
            Insert("t_item_barcode", new { item_barcode = "690002", item_no = "I2", code_type = "EAN13" });
            // The plan windows decide the prices seen later. I1 is 4.5 in B1 from 2026-12-01 to
            // 2026-12-31. I2 is 2.5 in B1 only during November 2026.
            Insert("t_plan_price", new { item_no = "I1", branch_no = "B1", sale_price = 4.5m, start_date = "2026-12-01 00:00:00", end_date = "2026-12-31 00:00:00" });
            Insert("t_plan_price", new { item_no = "I2", branch_no = "B1", sale_price = 2.5m, start_date = "2026-11-01 00:00:00", end_date = "2026-11-30 00:00:00" });
            // Both sheets use trans 10 and the PI prefix. QuerySheetMasters is later called with
            // trans "PI", and QuerySheetDetails with trans 10.
            Insert("t_sheet_master", new { sheet_no = "PI0001", trans = 10, branch_no = "B1", oper_area = "A", approve_flag = "1", oper_date = "2026-12-05 09:00:00" });
            Insert("t_sheet_master", new { sheet_no = "PI0002", trans = 10, branch_no = "B2", approve_flag = "0", oper_date = "2026-12-06 09:00:00" });
            Insert("t_sheet_detail", new { sheet_no = "PI0001", item_no = "I1", sale_price = 4.5m, real_qty = 10m });
            Insert("t_sheet_detail", new { sheet_no = "PI0001", item_no = "I2", sale_price = 2.5m, real_qty = 3m });
        }

        [Fact]
        public void RequestToken_issues_a_token_and_a_second_request_replaces_the_cached_one()
        {
            // The stored key and the key in the request are encrypted separately, each with its
            // own IV, so their texts differ. A match has to come from decrypting both to "secret".
            Insert("t_app_info", new { app_code = "APP", app_name = "Label", auth_token = Encrypt("secret") });
            var body = JObject.FromObject(new { app_id = "APP", app_key = Encrypt("secret"), client_id = "CLIENT" });

            var first = _controller.RequestToken(body).data.token;
            var second = _controller.RequestToken(body).data.token;

            // Each token is 64 characters. The second request issues a new token, and the runtime
            // cache keyed by client_id "CLIENT" holds that latest one.
            Assert.Equal(64, first.Length);
            Assert.NotEqual(first, second);
            Assert.Equal(second, HttpRuntime.Cache["CLIENT"]);
        }

        [Fact]
        public void RequestToken_refuses_a_wrong_key_an_unknown_app_and_a_missing_app_id()
        {
            Insert("t_app_info", new { app_code = "APP", app_name = "Label", auth_token = Encrypt("secret") });

            Assert.Throws<ArgumentException>(() => _controller.RequestToken(JObject.FromObject(new { app_id = "APP", app_key = Encrypt("other"), client_id = "C" })));
            Assert.Throws<ArgumentException>(() => _controller.RequestToken(JObject.FromObject(new { app_id = "NONE", app_key = Encrypt("secret"), client_id = "C" })));
            // The database file is deleted before this call. The test therefore expects the
            // missing app_id to be refused with ArgumentNullException without the t_app_info row
            // being found.
            System.IO.File.Delete("wms-test.db");
            Assert.Throws<ArgumentNullException>(() => _controller.RequestToken(JObject.FromObject(new { app_key = Encrypt("secret"), client_id = "C" })));
        }

        [Fact]
        public void QueryAppInfo_returns_the_app_record()
        {
            // auth_token here is not a ciphertext; only app_name is checked, so QueryAppInfo is
            // not expected to decrypt it.
            Insert("t_app_info", new { app_code = "APP", app_name = "Label", auth_token = "t" });

            Assert.Equal("Label", _controller.QueryAppInfo(JObject.Parse("{app_code:'APP'}")).data.app_name);
        }

        [Fact]
        public void UpdateSetting_stores_a_value_that_QuerySettings_reads_back()
        {
            Insert("t_sys_var", new { sys_var_id = "print_mode", sys_var_name = "Mode", sys_var_value = "A", branch_no = "B1" });
            Insert("t_sys_var", new { sys_var_id = "other", sys_var_name = "Other", sys_var_value = "X", branch_no = "B2" });

            // The body names no branch. The B1 query afterwards must return exactly one row,
            // print_mode, now holding "B"; the "other" row belongs to B2.
            Assert.True(_controller.UpdateSetting(JObject.Parse("{sys_var_id:'print_mode',sys_var_value:'B'}")).success);

            var rows = _controller.QuerySettings(JObject.Parse("{branch_no:'B1'}")).data;
            Assert.Equal("B", rows.Single().sys_var_value);
        }

        [Fact]
        public void Query_actions_filter_on_the_values_given()
        {
            Insert("t_supcust", new { supcust_no = "S1", sup_name = "Farm", supcust_flag = "S" });
            Insert("t_supcust", new { supcust_no = "K1", sup_name = "Shop", supcust_flag = "C" });
            Insert("t_item_cls", new { item_clsno = "01", item_clsname = "Fruit" });
            Insert("t_item_brand", new { item_brand = "BR1", item_brandname = "Acme" });
            Insert("t_basecode_type", new { code_type = "EAN13", code_name = "EAN-13" });

            // branch_clsno "D" matches only B2 (North). An empty body returns both branches.
            Assert.Equal("North", _controller.QueryBranchs(JObject.Parse("{branch_clsno:'D'}")).data.Single().branch_name);
            Assert.Equal(2, _controller.QueryBranchs(JObject.Parse("{}")).data.Count);
            Assert.Equal("K1", _controller.QuerySupcusts(JObject.Parse("{supcust_flag:'C'}")).data.Single().supcust_no);
            Assert.Equal("Fruit", _controller.QueryItemCls(JObject.Parse("{item_clsno:'01'}")).data.Single().item_clsname);
            Assert.Equal("Acme", _controller.QueryItemBrands(JObject.Parse("{}")).data.Single().item_brandname);
            Assert.Equal("690002", _controller.QueryItemBarcode(JObject.Parse("{item_no:'I2'}")).data.Single().item_barcode);
            Assert.Equal("I1", _controller.QueryItemBarcode(JObject.Parse("{item_barcode:'690001'}")).data.Single().item_no);
            // This action takes a null body.
            Assert.Equal("EAN-13", _controller.QueryBasecodeTypes(null).data.Single().code_name);
            Assert.Throws<InvalidOperationException>(() => _controller.QueryItemBarcode(new JObject()));
        }

        [Fact]
        public void QueryPlanPrice_and_QueryPlanDateRange_read_the_listed_items_on_the_use_date()
        {
            // Use date 2026-12-14 falls in I1's December window but after I2's November window, so
            // only I1 comes back, at 4.5, and its plan range ends on 2026-12-31.
            var body = JObject.Parse("{item_no:['I1','I2'],branch_no:'B1',use_date:'2026-12-14'}");

            Assert.Equal(4.5m, _controller.QueryPlanPrice(body).data.Single().sale_price);
            // Empty branch_no and use_date are expected to drop those filters, so both listed
            // items come back.
            Assert.Equal(2, _controller.QueryPlanPrice(JObject.Parse("{item_no:['I2','I1'],branch_no:'',use_date:''}")).data.Count);
            Assert.Equal(new DateTime(2026, 12, 31), _controller.QueryPlanDateRange(body).data.Single().end_date);
        }

        [Fact]
        public void QuerySheetMasters_and_QuerySheetDetails_read_the_sheet_of_the_type_given()
        {
            // With trans "PI", approved only, and December dates, PI0001 qualifies (approved,
            // dated 12-05). PI0002 has approve_flag "0" and is excluded. The paging values are
            // null.
            var masters = _controller.QuerySheetMasters(JObject.Parse("{trans:'PI',is_approved:true,sheet_no:'',branch_no:'',begin_date:'2026-12-01',end_date:'2026-12-31',page_index:null,page_size:null}")).data;
            Assert.Equal("PI0001", masters.Single().sheet_no);
            // No sheet is seeded for "PO", so the result is empty.
            Assert.Empty(_controller.QuerySheetMasters(JObject.Parse("{trans:'PO',is_approved:true,sheet_no:'',branch_no:'',begin_date:'',end_date:'',page_index:null,page_size:null}")).data);

            // is_eliminate false leaves out I2, whose flag is "1", so the single line is Apple
            // with real_qty 10.
            var details = _controller.QuerySheetDetails(JObject.Parse("{trans:10,sheet_no:'PI0001',branch_no:'B1',is_eliminate:false,is_color:false}")).data;
            Assert.Equal("Apple", details.Single().item_name);
            Assert.Equal(10m, details.Single().real_qty);
        }

        [Fact]
        public void QueryItemByItemNo_and_QueryItemByBarcode_take_the_branch_price_on_the_use_date()
        {
            // On 2026-12-14 the B1 plan price of 4.5 applies. On 2027-01-14, past the plan's
            // end_date, the item's own sale_price of 5 is expected.
            Assert.Equal(4.5m, _controller.QueryItemByItemNo(JObject.Parse("{item_no:'I1',branch_no:'B1',use_date:'2026-12-14'}")).data.Single().sale_price);
            Assert.Equal(5m, _controller.QueryItemByItemNo(JObject.Parse("{item_no:'I1',branch_no:'B1',use_date:'2027-01-14'}")).data.Single().sale_price);
            // Barcode 690002 belongs to the eliminated I2. It is found here with is_eliminate true
            // and a November use date; given alone, the same barcode yields no rows.
            Assert.Equal("Cola", _controller.QueryItemByBarcode(JObject.Parse("{item_barcode:'690002',branch_no:'B1',is_eliminate:true,use_date:'2026-11-14'}")).data.Single().item_name);
            Assert.Empty(_controller.QueryItemByBarcode(JObject.Parse("{item_barcode:'690002'}")).data);
        }

        [Fact]
        public void QueryNewItems_QueryItemNo_and_QueryItems_find_items()
        {
            // oper_date 2026-12-10 equals I1's build_date. I2's build date of 2026-01-01 does not
            // match.
            Assert.Equal("I1", _controller.QueryNewItems(JObject.Parse("{oper_date:'2026-12-10',branch_no:'B1'}")).data.Single().item_no);
            // A barcode keyword resolves to its item_no. A keyword with no match gives an empty
            // string, not null.
            Assert.Equal("I2", _controller.QueryItemNo(JObject.Parse("{keyword:'690002'}")).data);
            Assert.Equal("", _controller.QueryItemNo(JObject.Parse("{keyword:'none'}")).data);
            // With no filter, both items come back, including the eliminated I2. is_eliminate true
            // narrows the result to I2.
            Assert.Equal(2, _controller.QueryItems(JObject.Parse("{}")).data.Count);
            Assert.Equal("I2", _controller.QueryItems(JObject.Parse("{is_eliminate:true}")).data.Single().item_no);
            // Partial values still select I1: "ppl" inside Apple, "0" from class 01, "BR" from
            // brand BR1, and "B" from the branch numbers.
            Assert.Equal("I1", _controller.QueryItems(JObject.Parse("{keyword:'ppl',item_clsno:'0',item_brand:'BR',main_supcust:'S1',branch_no:'B'}")).data.Single().item_no);
        }

        [Fact]
        public void QueryTodoPrintJob_lists_jobs_of_the_last_two_days_and_none_gives_success_false()
        {
            // With no jobs seeded, the action reports success false.
            Assert.False(_controller.QueryTodoPrintJob().success);
            Insert("t_print_job", new { sheet_no = "OLD", trans_no = "PI", branch_no = "B1", print_flag = "0", create_date = DateTime.Now.AddDays(-3).ToString("yyyy-MM-dd HH:mm:ss") });
            Assert.True(_controller.CreateNewPrintJob(JObject.Parse("{sheet_no:'PI0001',trans_no:'PI'}")).success);

            var todo = _controller.QueryTodoPrintJob();
            Assert.True(todo.success);
            Assert.Equal("PI0001", todo.data.Single().sheet_no);
            Assert.Equal(2, new PricePrintAppService().QueryAllPrintJobs().Count);
        }

        [Fact]
        public void UpdateJobStatus_reports_whether_a_job_changed_and_needs_sheet_no()
        {
            Insert("t_print_job", new { sheet_no = "PI0001", trans_no = "PI", branch_no = "B1", print_flag = "0" });

            // The job row was inserted without printed_num and reads 1 after one printed update.
            Assert.True(_controller.UpdateJobStatus(JObject.Parse("{sheet_no:'PI0001',print_flag:'1'}")).success);
            Assert.Equal(1, new PricePrintAppService().QueryAllPrintJobs().Single().printed_num);
            // An unknown sheet changes no row and gives success false.
            Assert.False(_controller.UpdateJobStatus(JObject.Parse("{sheet_no:'NONE',print_flag:'1'}")).success);
            var missing = _controller.UpdateJobStatus(JObject.Parse("{print_flag:'1'}"));
            Assert.False(missing.success);
            // Without sheet_no, the response carries this exact message rather than throwing.
            Assert.Equal("sheet_no不能为null", missing.message);
        }

        [Fact]
        public void CreateNewPrintJob_requeues_an_existing_job_or_inserts_one_with_the_sheets_branch()
        {
            // This job has already been printed once. Creating it again must reset print_flag to
            // "0". PI0002 has no job, so a new row is inserted with B2, the branch of its sheet
            // master.
            Insert("t_print_job", new { sheet_no = "PI0001", trans_no = "PI", branch_no = "B1", print_flag = "1", printed_num = 1 });

            Assert.True(_controller.CreateNewPrintJob(JObject.Parse("{sheet_no:'PI0001',trans_no:'PI'}")).success);
            Assert.True(_controller.CreateNewPrintJob(JObject.Parse("{sheet_no:'PI0002',trans_no:'PI'}")).success);
            var jobs = new PricePrintAppService().QueryAllPrintJobs().OrderBy(j => j.sheet_no).ToList();
            Assert.Equal(new[] { "0", "0" }, jobs.Select(j => j.print_flag));
            Assert.Equal("B2", jobs[1].branch_no);

            // Without trans_no, no job is made; the response gives success false and this exact
            // message.
            var missing = _controller.CreateNewPrintJob(JObject.Parse("{sheet_no:'PI0003'}"));
            Assert.False(missing.success);
            Assert.Equal("trans_no不能为null", missing.message);
        }
    }
}
