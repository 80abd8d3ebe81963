CREATE PROCEDURE pr_fjxt_p_query_appinfo @app_code varchar(40) AS
SELECT app_code, app_name, auth_token FROM t_app_info WHERE app_code = @app_code
GO
CREATE PROCEDURE pr_fjxt_p_query_settings @branch_no varchar(20), @sys_var_id varchar(40) AS
SELECT sys_var_id, sys_var_name, sys_var_value, branch_no FROM t_sys_var
WHERE (@branch_no = '' OR branch_no = @branch_no) AND (@sys_var_id = '' OR sys_var_id = @sys_var_id)
GO
CREATE PROCEDURE pr_fjxt_set_sys_var_value @sys_var_id varchar(40), @sys_var_value varchar(400) AS
UPDATE t_sys_var SET sys_var_value = @sys_var_value WHERE sys_var_id = @sys_var_id
GO
CREATE PROCEDURE pr_fjxt_p_query_branchs @branch_no varchar(20), @branch_clsno varchar(20) AS
SELECT branch_no, branch_name, branch_clsno FROM t_branch
WHERE (@branch_no = '' OR branch_no = @branch_no) AND (@branch_clsno = '' OR branch_clsno = @branch_clsno)
GO
CREATE PROCEDURE pr_fjxt_p_query_supcusts @supcust_flag char(1) AS
SELECT supcust_no, sup_name, supcust_flag FROM t_supcust WHERE (@supcust_flag = '' OR supcust_flag = @supcust_flag)
GO
CREATE PROCEDURE pr_fjxt_p_query_plan_price @branch_no varchar(20), @usedate varchar(20), @item_nos varchar(max) AS
SELECT item_no, branch_no, sale_price, start_date, end_date FROM t_plan_price
WHERE (@branch_no = '' OR branch_no = @branch_no) AND (@usedate = '' OR @usedate BETWEEN start_date AND end_date)
  AND (@item_nos = '' OR CONCAT(',', @item_nos, ',') LIKE CONCAT('%,', item_no, ',%'))
GO
CREATE PROCEDURE pr_fjxt_p_query_plan_date_range @branch_no varchar(20), @usedate varchar(20), @item_nos varchar(max) AS
SELECT DISTINCT start_date, end_date FROM t_plan_price
WHERE (@branch_no = '' OR branch_no = @branch_no) AND (@usedate = '' OR @usedate BETWEEN start_date AND end_date)
  AND (@item_nos = '' OR CONCAT(',', @item_nos, ',') LIKE CONCAT('%,', item_no, ',%'))
GO
CREATE PROCEDURE pr_fjxt_p_query_sheet_master @trans int, @is_approved char(1), @sheet_no varchar(30), @operarea varchar(20), @branch_no varchar(20), @begin_date varchar(20), @end_date varchar(20) AS
SELECT sheet_no, branch_no, approve_flag, oper_date FROM t_sheet_master
WHERE trans = @trans AND approve_flag = @is_approved AND (@sheet_no = '' OR sheet_no = @sheet_no)
  AND (@operarea = '' OR oper_area = @operarea) AND (@branch_no = '' OR branch_no = @branch_no)
  AND (@begin_date = '' OR oper_date >= @begin_date) AND (@end_date = '' OR oper_date <= @end_date)
GO
CREATE PROCEDURE pr_fjxt_p_query_sheet_details @trans int, @is_eliminate char(1), @sheet_no varchar(30), @branch_no varchar(20) AS
SELECT d.sheet_no, d.item_no, i.item_name, d.sale_price, d.real_qty
FROM t_sheet_detail d JOIN t_sheet_master m ON m.sheet_no = d.sheet_no JOIN t_item i ON i.item_no = d.item_no
WHERE m.trans = @trans AND i.is_eliminate = @is_eliminate AND (@sheet_no = '' OR d.sheet_no = @sheet_no) AND (@branch_no = '' OR m.branch_no = @branch_no)
GO
CREATE PROCEDURE pr_fjxt_p_query_item_by_itemno @is_eliminate char(1), @use_date varchar(20), @branch_no varchar(20), @item_no varchar(20) AS
SELECT i.item_no, i.item_name, ISNULL(p.sale_price, i.sale_price) AS sale_price
FROM t_item i LEFT JOIN t_plan_price p ON p.item_no = i.item_no AND p.branch_no = @branch_no AND @use_date BETWEEN p.start_date AND p.end_date
WHERE i.item_no = @item_no AND i.is_eliminate = @is_eliminate
GO
CREATE PROCEDURE pr_fjxt_p_query_item_by_barcode @is_eliminate char(1), @use_date varchar(20), @branch_no varchar(20), @item_no varchar(40) AS
SELECT i.item_no, i.item_name, ISNULL(p.sale_price, i.sale_price) AS sale_price
FROM t_item_barcode b JOIN t_item i ON i.item_no = b.item_no
  LEFT JOIN t_plan_price p ON p.item_no = i.item_no AND p.branch_no = @branch_no AND @use_date BETWEEN p.start_date AND p.end_date
WHERE b.item_barcode = @item_no AND i.is_eliminate = @is_eliminate
GO
CREATE PROCEDURE pr_fjxt_p_query_new_items @oper_date varchar(20), @branch_no varchar(20) AS
SELECT i.item_no, i.item_name, ISNULL(p.sale_price, i.sale_price) AS sale_price, i.build_date
FROM t_item i LEFT JOIN t_plan_price p ON p.item_no = i.item_no AND p.branch_no = @branch_no AND @oper_date BETWEEN p.start_date AND p.end_date
WHERE i.build_date >= @oper_date
GO
CREATE PROCEDURE pr_fjxt_p_query_itemno @keyword varchar(40) AS
SELECT item_no FROM t_item WHERE item_no = @keyword OR item_no IN (SELECT item_no FROM t_item_barcode WHERE item_barcode = @keyword)
GO
CREATE PROCEDURE pr_fjxt_p_query_items @is_eliminate char(1), @itemclsno varchar(21), @main_supcust varchar(20), @item_brand varchar(21), @branch_no varchar(20), @branch_no_like varchar(21), @keyword varchar(100) AS
SELECT i.item_no, i.item_name, i.item_clsno, i.item_brand, i.sale_price FROM t_item i
WHERE (@is_eliminate = '' OR i.is_eliminate = @is_eliminate) AND i.item_clsno LIKE @itemclsno AND i.item_brand LIKE @item_brand
  AND (@main_supcust = '' OR i.main_supcust = @main_supcust)
  AND (@branch_no = '' OR i.item_no IN (SELECT item_no FROM t_plan_price WHERE branch_no LIKE @branch_no_like))
  AND (@keyword = '' OR i.item_no = @keyword OR i.item_name LIKE CONCAT('%', @keyword, '%'))
GO
CREATE PROCEDURE pr_fjxt_p_query_item_cls @item_clsno varchar(20) AS
SELECT item_clsno, item_clsname FROM t_item_cls WHERE (@item_clsno = '' OR item_clsno = @item_clsno)
GO
CREATE PROCEDURE pr_fjxt_p_query_item_brands @item_brand varchar(20) AS
SELECT item_brand, item_brandname FROM t_item_brand WHERE (@item_brand = '' OR item_brand = @item_brand)
GO
CREATE PROCEDURE pr_fjxt_p_query_item_barcode @item_no varchar(20), @item_barcode varchar(40) AS
SELECT item_barcode, item_no FROM t_item_barcode WHERE (@item_no = '' OR item_no = @item_no) AND (@item_barcode = '' OR item_barcode = @item_barcode)
GO
CREATE PROCEDURE pr_fjxt_p_query_basecode_types AS
SELECT code_type, code_name FROM t_basecode_type
GO
CREATE PROCEDURE pr_fjxt_p_query_all_print_jobs AS
SELECT sheet_no, trans_no, branch_no, print_flag, printed_num, create_date, oper_date FROM t_print_job
GO
CREATE PROCEDURE pr_fjxt_p_query_todo_print_job @create_date varchar(20) AS
SELECT sheet_no, trans_no, branch_no, print_flag, printed_num, create_date, oper_date FROM t_print_job
WHERE print_flag = '0' AND create_date >= @create_date
GO
CREATE PROCEDURE pr_fjxt_p_update_job_status @print_flag char(1), @create_date varchar(20), @oper_date varchar(20), @sheet_no varchar(30) AS
UPDATE t_print_job SET print_flag = @print_flag, create_date = @create_date, oper_date = @oper_date,
  printed_num = printed_num + CASE WHEN @print_flag = '1' THEN 1 ELSE 0 END
WHERE sheet_no = @sheet_no
GO
CREATE PROCEDURE pr_fjxt_p_get_branch_info @sheet_no varchar(30) AS
SELECT branch_no FROM t_sheet_master WHERE sheet_no = @sheet_no
GO
CREATE PROCEDURE pr_fjxt_p_create_new_print_job @sheet_no varchar(30), @trans_no varchar(10), @branch_no varchar(20), @create_date varchar(20), @oper_date varchar(20) AS
INSERT INTO t_print_job (sheet_no, trans_no, branch_no, print_flag, printed_num, create_date, oper_date)
VALUES (@sheet_no, @trans_no, @branch_no, '0', 0, @create_date, @oper_date)
GO
CREATE PROCEDURE pr_fjxt_insert_jh_detail @sheet_no varchar(30), @voucher_no varchar(30), @d_branch_no varchar(20), @item_no varchar(20), @real_qty decimal(18,4), @large_qty decimal(18,4), @org_real_qty decimal(18,4), @branch_no varchar(20), @auto_sheettype varchar(10), @auto_custno varchar(20), @auto_dbranchno varchar(20), @ret_flag char(1) AS
INSERT INTO t_jh_detail (sheet_no, voucher_no, d_branch_no, item_no, real_qty, large_qty, org_real_qty, branch_no, auto_sheettype, auto_custno, auto_dbranchno)
VALUES (@sheet_no, @voucher_no, @d_branch_no, @item_no, @real_qty, @large_qty, @org_real_qty, @branch_no, @auto_sheettype, @auto_custno, @auto_dbranchno);
SELECT SCOPE_IDENTITY() AS flow_id WHERE @ret_flag = '1'
GO
CREATE PROCEDURE pr_fjxt_update_jh_detail @sheet_no varchar(30), @real_qty decimal(18,4), @large_qty decimal(18,4), @item_state varchar(10), @flow_id int AS
UPDATE t_jh_detail SET real_qty = @real_qty, large_qty = @large_qty, item_state = @item_state WHERE flow_id = @flow_id AND sheet_no = @sheet_no
GO
