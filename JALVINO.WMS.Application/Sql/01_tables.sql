CREATE TABLE t_app_info (app_code varchar(40) NOT NULL PRIMARY KEY, app_name varchar(100), auth_token varchar(400))
GO
CREATE TABLE t_sys_var (sys_var_id varchar(40) NOT NULL PRIMARY KEY, sys_var_name varchar(100), sys_var_value varchar(400), branch_no varchar(20) NOT NULL DEFAULT '')
GO
CREATE TABLE t_branch (branch_no varchar(20) NOT NULL PRIMARY KEY, branch_name varchar(100), branch_clsno varchar(20) NOT NULL DEFAULT '')
GO
CREATE TABLE t_supcust (supcust_no varchar(20) NOT NULL PRIMARY KEY, sup_name varchar(100), supcust_flag char(1) NOT NULL)
GO
CREATE TABLE t_item_cls (item_clsno varchar(20) NOT NULL PRIMARY KEY, item_clsname varchar(100))
GO
CREATE TABLE t_item_brand (item_brand varchar(20) NOT NULL PRIMARY KEY, item_brandname varchar(100))
GO
CREATE TABLE t_item (item_no varchar(20) NOT NULL PRIMARY KEY, item_name varchar(100), item_clsno varchar(20) NOT NULL DEFAULT '', item_brand varchar(20) NOT NULL DEFAULT '', main_supcust varchar(20) NOT NULL DEFAULT '', sale_price decimal(18,4) NOT NULL DEFAULT 0, is_eliminate char(1) NOT NULL DEFAULT '0', build_date datetime)
GO
CREATE TABLE t_item_barcode (item_barcode varchar(40) NOT NULL PRIMARY KEY, item_no varchar(20) NOT NULL, code_type varchar(20))
GO
CREATE TABLE t_basecode_type (code_type varchar(20) NOT NULL PRIMARY KEY, code_name varchar(100))
GO
CREATE TABLE t_plan_price (item_no varchar(20) NOT NULL, branch_no varchar(20) NOT NULL, sale_price decimal(18,4) NOT NULL, start_date datetime NOT NULL, end_date datetime NOT NULL)
GO
CREATE TABLE t_sheet_master (sheet_no varchar(30) NOT NULL PRIMARY KEY, trans int NOT NULL, branch_no varchar(20) NOT NULL, oper_area varchar(20) NOT NULL DEFAULT '', approve_flag char(1) NOT NULL DEFAULT '0', oper_date datetime)
GO
CREATE TABLE t_sheet_detail (sheet_no varchar(30) NOT NULL, item_no varchar(20) NOT NULL, sale_price decimal(18,4) NOT NULL DEFAULT 0, real_qty decimal(18,4) NOT NULL DEFAULT 0)
GO
CREATE TABLE t_print_job (sheet_no varchar(30) NOT NULL PRIMARY KEY, trans_no varchar(10), branch_no varchar(20), print_flag char(1) NOT NULL DEFAULT '0', printed_num int NOT NULL DEFAULT 0, create_date datetime, oper_date datetime)
GO
CREATE TABLE t_jh_detail (flow_id int IDENTITY(1,1) PRIMARY KEY, sheet_no varchar(30), voucher_no varchar(30), d_branch_no varchar(20), item_no varchar(20), real_qty decimal(18,4), large_qty decimal(18,4), org_real_qty decimal(18,4), branch_no varchar(20), auto_sheettype varchar(10), auto_custno varchar(20), auto_dbranchno varchar(20), item_state varchar(10) NOT NULL DEFAULT '0')
GO
CREATE TABLE t_api_func (func_id varchar(40) NOT NULL PRIMARY KEY, func_procedure varchar(100) NOT NULL)
GO
