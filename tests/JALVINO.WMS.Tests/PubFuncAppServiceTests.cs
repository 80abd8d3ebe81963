/*
 * Tests PubFuncAppService against a fresh database per test. GetPubFuncData looks up a func_id in
 * t_api_func, runs the named stored procedure with values taken from the JSON body, and reports
 * problems through its error out-parameter. The picking methods insert and update t_jh_detail
 * lines and assign flow ids. UpgradeDb is run on a deliberately broken script. The constructor
 * seeds one branch, two items and the "branchs" func that the first tests call.
 */
using JALVINO.WMS.Application;
using JALVINO.WMS.Application.Common;
using JALVINO.WMS.Application.Models;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Xunit;

namespace JALVINO.WMS.Tests
{
    public class PubFuncAppServiceTests : DatabaseTest
    {
        private readonly PubFuncAppService _service = new PubFuncAppService();

        public PubFuncAppServiceTests()
        {
            Insert("t_branch", new { branch_no = "B1", branch_name = "Main", branch_clsno = "C" });
            Insert("t_item", new { item_no = "I1", item_name = "Apple" });
            Insert("t_item", new { item_no = "I2", item_name = "Cola" });
            // The procedure is expected to come from the Sql folder scripts that DatabaseTest
            // loads. The later tests show it needs both branch_no and branch_clsno.
            Insert("t_api_func", new { func_id = "branchs", func_procedure = "pr_fjxt_p_query_branchs" });
        }

        [Fact]
        public void GetPubFuncData_runs_the_procedure_of_the_func_with_scalar_parameters()
        {
            string error;
            // An empty branch_clsno still counts as supplied. Only a missing key is reported.
            var dt = _service.GetPubFuncData("branchs", JObject.Parse("{branch_no:'B1',branch_clsno:''}"), out error);

            Assert.Equal("", error);
            Assert.Equal("Main", dt.Rows[0]["branch_name"]);
        }

        [Fact]
        public void GetPubFuncData_hands_a_tbl_parameter_on_as_a_table()
        {
            DBHelper.ExecuteSql("CREATE TYPE tt_item_nos AS TABLE (item_no varchar(20))");
            DBHelper.ExecuteSql("CREATE PROCEDURE pr_test_items @tbl_items tt_item_nos READONLY AS SELECT i.item_name FROM t_item i JOIN @tbl_items t ON t.item_no = i.item_no");
            Insert("t_api_func", new { func_id = "items", func_procedure = "pr_test_items" });

            string error;
            // The JSON array under tbl_items must arrive as a one-row table, so the join finds I2.
            var dt = _service.GetPubFuncData("items", JObject.Parse("{tbl_items:[{item_no:'I2'}]}"), out error);

            Assert.Equal("", error);
            Assert.Equal("Cola", dt.Rows[0]["item_name"]);
        }

        [Fact]
        public void GetPubFuncData_lists_missing_parameters_and_refuses_an_unknown_func()
        {
            string error;
            // An empty body still yields an empty table, not null. The error names every missing
            // parameter.
            Assert.Equal(0, _service.GetPubFuncData("branchs", new JObject(), out error).Rows.Count);
            Assert.Contains("缺少参数:branch_no", error);
            Assert.Contains("缺少参数:branch_clsno", error);

            // An unknown func_id gives the 获取方法失败 text in error.
            _service.GetPubFuncData("none", new JObject(), out error);
            Assert.Contains("获取方法失败", error);
        }

        [Fact]
        public void InsertPickingItemsFJXT_writes_the_new_flow_ids_back()
        {
            var items = new List<PickingVoucherDetail>
            {
                new PickingVoucherDetail { sheet_no = "JH1", item_no = "I1", real_qty = 2m },
                new PickingVoucherDetail { sheet_no = "JH1", item_no = "I2", real_qty = 3m }
            };

            string error;
            var dt = _service.InsertPickingItemsFJXT(items, out error);

            Assert.Equal("", error);
            // New lines get flow_id 1 and 2 in list order. The ids are written back into the
            // passed objects and also appear in the returned table.
            Assert.Equal(new[] { 1m, 2m }, new[] { items[0].flow_id, items[1].flow_id });
            Assert.Equal(2m, dt.Rows[1]["flow_id"]);
            Assert.Equal(2, DBHelper.GetData("SELECT * FROM t_jh_detail").Rows.Count);
        }

        [Fact]
        public void UpdatePickingItemsFJXT_inserts_new_lines_updates_the_others_and_rolls_back_a_batch_that_changes_nothing()
        {
            string error;
            _service.InsertPickingItemsFJXT(new List<PickingVoucherDetail> { new PickingVoucherDetail { sheet_no = "JH1", item_no = "I1", real_qty = 2m, org_real_qty = 2m } }, out error);

            // The first line has flow_id 1 and updates the existing row. The second has no flow_id
            // and is inserted, giving two rows.
            Assert.True(_service.UpdatePickingItemsFJXT(new List<PickingVoucherDetail>
            {
                new PickingVoucherDetail { flow_id = 1m, sheet_no = "JH1", real_qty = 5m, large_qty = 1m, item_state = "1" },
                new PickingVoucherDetail { sheet_no = "JH1", item_no = "I2", real_qty = 4m, org_real_qty = 0m }
            }, out error));
            var rows = DBHelper.GetData("SELECT flow_id, real_qty, item_state FROM t_jh_detail ORDER BY flow_id").Rows;
            Assert.Equal(2, rows.Count);
            Assert.Equal(5m, rows[0]["real_qty"]);
            Assert.Equal("1", rows[0]["item_state"]);

            // Changing only real_qty still counts as a change. The error text becomes the
            // assertion message if the call fails.
            Assert.True(_service.UpdatePickingItemsFJXT(new List<PickingVoucherDetail>
            {
                new PickingVoucherDetail { flow_id = 1m, sheet_no = "JH1", real_qty = 6m }
            }, out error), error);
            Assert.Equal(6m, DBHelper.GetSingle("SELECT real_qty FROM t_jh_detail WHERE flow_id = 1"));

            // flow_id 9 matches no line. The batch changes nothing, is rolled back, and gives
            // false.
            Assert.False(_service.UpdatePickingItemsFJXT(new List<PickingVoucherDetail>
            {
                new PickingVoucherDetail { flow_id = 9m, sheet_no = "JH1", real_qty = 1m, large_qty = 1m, item_state = "2" }
            }, out error));
        }

        [Fact]
        public void UpgradeDb_gives_false_and_undoes_the_batches_before_a_script_fails()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "wms-upgrade-test")).FullName;
            // The first batch inserts B9. The second tries to create the existing t_branch table
            // and fails. UpgradeDb must return false and undo the B9 insert, leaving only the
            // constructor's B1 row.
            File.WriteAllText(Path.Combine(folder, "bad.sql"), "INSERT INTO t_branch (branch_no) VALUES ('B9')\nGO\nCREATE TABLE t_branch (branch_no varchar(20))\nGO\n");

            Assert.False(_service.UpgradeDb(folder));
            Assert.Equal(1, DBHelper.GetData("SELECT * FROM t_branch").Rows.Count);
        }
    }
}
