-- The database of the challan screens: tables, then the reference data.
-- Dates are yyyy-MM-dd text; flags are 0/1.

-- branch_id and fin_year are the branch and financial year the user last selected.
CREATE TABLE users (user_id INTEGER PRIMARY KEY, user_name TEXT NOT NULL, is_super_admin INTEGER NOT NULL DEFAULT 0, is_checker INTEGER NOT NULL DEFAULT 0,
  branch_id INTEGER NOT NULL, fin_year INTEGER NOT NULL);
CREATE TABLE user_rights (user_id INTEGER NOT NULL, screen_key TEXT NOT NULL, control_key TEXT NOT NULL, allowed INTEGER NOT NULL DEFAULT 1);
CREATE TABLE user_licence (user_id INTEGER NOT NULL, feature_name TEXT NOT NULL, is_assigned INTEGER NOT NULL DEFAULT 1);
CREATE TABLE branch (branch_id INTEGER PRIMARY KEY, code TEXT NOT NULL, parent_branch_name TEXT NOT NULL DEFAULT '', tan TEXT NOT NULL DEFAULT '', exclude_challan INTEGER NOT NULL DEFAULT 0);
-- status_id 1 is a government deductor; category_code M or K is a company or a branch of one.
CREATE TABLE deductor (branch_id INTEGER NOT NULL, form_type INTEGER NOT NULL, quarter INTEGER NOT NULL, tan TEXT NOT NULL DEFAULT '', status_id INTEGER NOT NULL DEFAULT 2, category_code TEXT NOT NULL DEFAULT '', deductor_type_id INTEGER NOT NULL DEFAULT 1);
CREATE TABLE tax_section (section_id INTEGER PRIMARY KEY, form_type INTEGER NOT NULL, tax_name TEXT NOT NULL, section_name TEXT NOT NULL, short_desc TEXT NOT NULL DEFAULT '', description TEXT NOT NULL DEFAULT '');
CREATE TABLE default_settings (mode_of_payment INTEGER NOT NULL DEFAULT 0, lock_q1 INTEGER NOT NULL DEFAULT 0, lock_q2 INTEGER NOT NULL DEFAULT 0, lock_q3 INTEGER NOT NULL DEFAULT 0, lock_q4 INTEGER NOT NULL DEFAULT 0, locked_months TEXT NOT NULL DEFAULT '');
-- A quarter locked by bulk challan, and a quarter whose regular or correction return is filed.
CREATE TABLE quarter_lock (branch_id INTEGER NOT NULL, form_type INTEGER NOT NULL, quarter INTEGER NOT NULL);
CREATE TABLE ereturn (branch_id INTEGER NOT NULL, form_type INTEGER NOT NULL, quarter INTEGER NOT NULL);
-- A bank is known by its BSR code: bank_id is that code's number.
CREATE TABLE challan (challan_id INTEGER PRIMARY KEY AUTOINCREMENT, branch_id INTEGER NOT NULL, form_type INTEGER NOT NULL, quarter INTEGER NOT NULL, serial_no INTEGER NOT NULL,
  section_id INTEGER NOT NULL, income_tax REAL NOT NULL DEFAULT 0, surcharge REAL NOT NULL DEFAULT 0, education_cess REAL NOT NULL DEFAULT 0, interest REAL NOT NULL DEFAULT 0,
  penalty REAL NOT NULL DEFAULT 0, others REAL NOT NULL DEFAULT 0, fee REAL NOT NULL DEFAULT 0, total_amount REAL NOT NULL DEFAULT 0, minor_head INTEGER NOT NULL DEFAULT 200,
  mode_of_payment INTEGER NOT NULL DEFAULT 0, bank_challan_no TEXT NOT NULL DEFAULT '', paid_date TEXT NOT NULL DEFAULT '1900-01-01', cheque_no TEXT NOT NULL DEFAULT '',
  cheque_date TEXT NOT NULL DEFAULT '1900-01-01', drawn_on TEXT NOT NULL DEFAULT '', transfer_voucher_no TEXT NOT NULL DEFAULT '', tv_receipt_no TEXT NOT NULL DEFAULT '',
  bank_id INTEGER NOT NULL DEFAULT -1, is_company INTEGER NOT NULL DEFAULT 0, is_nill_challan TEXT NOT NULL DEFAULT 'N', is_auto_generated INTEGER NOT NULL DEFAULT 0, cin_status TEXT NOT NULL DEFAULT '');
-- The audit trail of challans; a challan's state is its latest entry (trans_status 1 pending, 2 approved, 3 rejected, 4 to be deleted, 5 deleted).
CREATE TABLE audit (audit_id INTEGER PRIMARY KEY AUTOINCREMENT, record_id INTEGER NOT NULL, audit_date TEXT NOT NULL, audit_type INTEGER NOT NULL, trans_status INTEGER NOT NULL, user_id INTEGER NOT NULL, remarks TEXT NOT NULL DEFAULT '');
CREATE TABLE data_audit (data_audit_id INTEGER PRIMARY KEY AUTOINCREMENT, code TEXT NOT NULL, user_id INTEGER NOT NULL, remarks TEXT NOT NULL, branch_id INTEGER NOT NULL, created TEXT NOT NULL);
-- deductee_code 1 is a company deductee, 2 a non-company one.
CREATE TABLE deduction (deduction_id INTEGER PRIMARY KEY, branch_id INTEGER NOT NULL, form_type INTEGER NOT NULL, quarter INTEGER NOT NULL, serial_no INTEGER NOT NULL,
  deductee_name TEXT NOT NULL, deductee_code INTEGER NOT NULL DEFAULT 2, section_id INTEGER NOT NULL);
CREATE TABLE part_payment (part_payment_id INTEGER PRIMARY KEY, deduction_id INTEGER NOT NULL, income_tax REAL NOT NULL DEFAULT 0, surcharge REAL NOT NULL DEFAULT 0,
  education_cess REAL NOT NULL DEFAULT 0, deducted_date TEXT NOT NULL DEFAULT '1900-01-01');
CREATE TABLE deduction_link (deduction_link_id INTEGER PRIMARY KEY AUTOINCREMENT, challan_id INTEGER NOT NULL, deduction_id INTEGER NOT NULL, part_payment_id INTEGER NOT NULL UNIQUE, quarter INTEGER NOT NULL);
-- The quarterly statement status received for a branch's return.
CREATE TABLE qss (branch_id INTEGER NOT NULL, form_type INTEGER NOT NULL, quarter INTEGER NOT NULL, fin_year TEXT NOT NULL, qss_record TEXT NOT NULL, last_received_date TEXT NOT NULL);
-- Master parking: a month's (for_period = month and calendar year, e.g. 52024) TDS and parked amounts.
CREATE TABLE master_parking (branch_id INTEGER NOT NULL, form_type TEXT NOT NULL, for_period TEXT NOT NULL, tds_amount REAL NOT NULL DEFAULT 0, parked_amount REAL NOT NULL DEFAULT 0, account_no TEXT NOT NULL DEFAULT '');
-- Imported payment records of a month; matched ones become auto-generated challans, the rest are the exception report.
CREATE TABLE text_import (text_import_id INTEGER PRIMARY KEY AUTOINCREMENT, branch_id INTEGER NOT NULL, form_type INTEGER NOT NULL, fin_year INTEGER NOT NULL, month INTEGER NOT NULL,
  section_id INTEGER NOT NULL, deductee_name TEXT NOT NULL, pan TEXT NOT NULL DEFAULT '', amount_paid REAL NOT NULL DEFAULT 0, tds_amount REAL NOT NULL DEFAULT 0,
  is_matched INTEGER NOT NULL DEFAULT 0, challan_id INTEGER);

-- Tax sections by form (1 24Q, 2 26Q, 3 27Q, 4 27EQ). 23 and 24 are the old 194I(a)/(b) codes.
INSERT INTO tax_section VALUES (1, 1, '92B', '192', 'Salary', 'Payment of salary');
INSERT INTO tax_section VALUES (2, 2, '94C', '194C', 'Contractors', 'Payment to contractors and sub-contractors');
INSERT INTO tax_section VALUES (3, 2, '94J', '194J', 'Professional fees', 'Fees for professional or technical services');
INSERT INTO tax_section VALUES (4, 2, '94A', '194A', '', 'Interest other than interest on securities');
INSERT INTO tax_section VALUES (5, 2, '4DA', '194DA', '', 'Payment in respect of life insurance policy');
INSERT INTO tax_section VALUES (6, 2, '4BA', '194LBA', '', 'Income from units of a business trust');
INSERT INTO tax_section VALUES (7, 2, '92D', '192A', '', 'Accumulated balance of provident fund');
INSERT INTO tax_section VALUES (8, 2, 'LBB', '194LBB', '', 'Income from units of an investment fund');
INSERT INTO tax_section VALUES (9, 2, '4IC', '194IC', '', 'Payment under a specified agreement');
INSERT INTO tax_section VALUES (10, 3, '195', '195', 'Other sums', 'Other sums payable to a non-resident');
INSERT INTO tax_section VALUES (11, 3, '4LC', '194LC', '', 'Interest from an Indian company on foreign borrowing');
INSERT INTO tax_section VALUES (12, 3, '4BA', '194LBA', '', 'Income from units of a business trust');
INSERT INTO tax_section VALUES (13, 3, 'LBB', '194LBB', '', 'Income from units of an investment fund');
INSERT INTO tax_section VALUES (14, 4, '6CA', '206C', '', 'Alcoholic liquor for human consumption');
INSERT INTO tax_section VALUES (23, 2, '4IA', '194I(a)', '', 'Payment of rent of Plant & Machinery');
INSERT INTO tax_section VALUES (24, 2, '4IB', '194I(b)', '', 'Payment of rent of Land & Building');
INSERT INTO tax_section VALUES (25, 2, '94I', '194I', 'Rent', 'Payment of rent');

INSERT INTO default_settings (mode_of_payment) VALUES (1);

-- The signed-in user of the sign-in stand-in, its branch and the branch's deductor for every form and quarter.
INSERT INTO users VALUES (1, 'branchuser', 0, 0, 1, 2024);
INSERT INTO branch VALUES (1, 'BR001', 'Head Office', 'MUMA12345B', 0);
INSERT INTO deductor SELECT 1, f.v, q.v, 'MUMA12345B', 2, 'K', 1 FROM (SELECT 1 v UNION SELECT 2 UNION SELECT 3 UNION SELECT 4) f, (SELECT 1 v UNION SELECT 2 UNION SELECT 3 UNION SELECT 4) q;
INSERT INTO user_rights SELECT 1, s.k, c.k, 1 FROM (SELECT 'F24QCha' k UNION SELECT 'F26QCha' UNION SELECT 'F27QCha' UNION SELECT 'F27EQCha') s,
  (SELECT 'Save' k UNION SELECT 'FromDed' UNION SELECT 'LinkDed' UNION SELECT 'Delete') c;
INSERT INTO user_licence VALUES (1, 'FORM24Q', 1), (1, 'FORM26Q', 1), (1, 'FORM27Q', 1);
