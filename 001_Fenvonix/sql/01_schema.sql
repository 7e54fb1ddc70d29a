-- Fenvonix main database: the tables and columns the program's SQL names, in their plainest form.
-- Tables that an add-on creates when it is registered (AddonRegisterWindow) are not here.

CREATE TABLE `account_cust` (
  `code` VARCHAR(20) NOT NULL,
  `bankbook_code` INT NULL DEFAULT 0,
  `biztype` INT NULL DEFAULT 0,
  `card_code` INT NULL DEFAULT 0,
  `ccode_type` INT NULL DEFAULT 0,
  `co_name` VARCHAR(100) NULL DEFAULT '',
  `comp_sn` VARCHAR(100) NULL DEFAULT '',
  `hidden` TINYINT(1) NULL DEFAULT 0,
  `ocode` INT NULL DEFAULT 0,
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `accounts` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `name` VARCHAR(100) NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `authority_category` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `data_created` DATETIME NULL DEFAULT NULL,
  `name` VARCHAR(100) NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `authority_item` (
  `code` VARCHAR(100) NOT NULL,
  `auth_cate_code` INT NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `del_auth_able` TINYINT(1) NULL DEFAULT 0,
  `edit_auth_able` TINYINT(1) NULL DEFAULT 0,
  `input_auth_able` TINYINT(1) NULL DEFAULT 0,
  `name` VARCHAR(100) NULL DEFAULT '',
  `remarks` TEXT NULL DEFAULT '',
  `use_android` TINYINT(1) NULL DEFAULT 0,
  `use_pda` TINYINT(1) NULL DEFAULT 0,
  `view_auth_able` TINYINT(1) NULL DEFAULT 0,
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `authority_set` (
  `auth_group_code` INT NOT NULL,
  `auth_item_code` VARCHAR(100) NOT NULL,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `del_auth_allow` TINYINT(1) NULL DEFAULT 0,
  `edit_auth_allow` TINYINT(1) NULL DEFAULT 0,
  `input_auth_allow` TINYINT(1) NULL DEFAULT 0,
  `view_auth_allow` TINYINT(1) NULL DEFAULT 0,
  PRIMARY KEY (`auth_group_code`, `auth_item_code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `authority_user_group` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `name` VARCHAR(100) NULL DEFAULT '',
  `remarks` TEXT NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `bank` (
  `code` VARCHAR(3) NOT NULL,
  `bankalias` VARCHAR(100) NULL DEFAULT '',
  `hidden` TINYINT(1) NULL DEFAULT 0,
  `name` VARCHAR(100) NULL DEFAULT '',
  `remarks` TEXT NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `bankbook` (
  `nidx` INT NOT NULL AUTO_INCREMENT,
  `accountholder` VARCHAR(100) NULL DEFAULT '',
  `acnt_code` VARCHAR(50) NULL DEFAULT '',
  `acntnumber` VARCHAR(100) NULL DEFAULT '',
  `amount` DOUBLE NULL DEFAULT 0,
  `automsg` VARCHAR(100) NULL DEFAULT '',
  `autoyn` TINYINT(1) NULL DEFAULT 0,
  `bankbook_code` INT NULL DEFAULT 0,
  `bankcode` VARCHAR(100) NULL DEFAULT '',
  `begin_amount` DOUBLE NULL DEFAULT 0,
  `bid` VARCHAR(100) NULL DEFAULT '',
  `bpwd` VARCHAR(100) NULL DEFAULT '',
  `buse` INT NULL DEFAULT 0,
  `card_code` INT NULL DEFAULT 0,
  `co_name` VARCHAR(100) NULL DEFAULT '',
  `code` INT NULL DEFAULT 0,
  `comp_alias` VARCHAR(100) NULL DEFAULT '',
  `comp_sn` VARCHAR(100) NULL DEFAULT '',
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `dealdate` DATE NULL DEFAULT NULL,
  `dealtype` INT NULL DEFAULT 0,
  `fee` DOUBLE NULL DEFAULT 0,
  `fixyn` TINYINT(1) NULL DEFAULT 0,
  `hidden` TINYINT(1) NULL DEFAULT 0,
  `idnum` VARCHAR(100) NULL DEFAULT '',
  `ipwd` VARCHAR(100) NULL DEFAULT '',
  `line` INT NULL DEFAULT 0,
  `name` VARCHAR(100) NULL DEFAULT '',
  `ocode` INT NULL DEFAULT 0,
  `part` TINYINT NULL DEFAULT 0,
  `pwd` VARCHAR(100) NULL DEFAULT '',
  `remarks` TEXT NULL DEFAULT '',
  `shopyn` TINYINT(1) NULL DEFAULT 0,
  `yyyymm` INT NULL DEFAULT 0,
  PRIMARY KEY (`nidx`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `bankbook_begin` (
  `yyyymm` INT NOT NULL,
  `bankbook_code` INT NOT NULL,
  `begin_amount` DOUBLE NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `hidden` TINYINT(1) NULL DEFAULT 0,
  `nidx` INT NULL DEFAULT 0,
  PRIMARY KEY (`yyyymm`, `bankbook_code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `bizmoashot` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `biztype` INT NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `faxno` VARCHAR(100) NULL DEFAULT '',
  `gubun` INT NULL DEFAULT 0,
  `midx` INT NULL DEFAULT 0,
  `refund_yn` TINYINT NULL DEFAULT 0,
  `result` VARCHAR(100) NULL DEFAULT '',
  `titlename` VARCHAR(100) NULL DEFAULT '',
  `type` INT NULL DEFAULT 0,
  `usepoint` DOUBLE NULL DEFAULT 0,
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `buy_d` (
  `midx` INT NOT NULL,
  `seq` INT NOT NULL,
  `acdntat` VARCHAR(100) NULL DEFAULT '',
  `amount` DOUBLE NULL DEFAULT 0,
  `biztype` INT NULL DEFAULT 0,
  `buyprice` DOUBLE NULL DEFAULT 0,
  `car_code` INT NULL DEFAULT 0,
  `ccode` INT NULL DEFAULT 0,
  `charge_code` INT NULL DEFAULT 0,
  `cnt` INT NULL DEFAULT 0,
  `code` INT NULL DEFAULT 0,
  `code1` VARCHAR(100) NULL DEFAULT '',
  `comp_name` VARCHAR(100) NULL DEFAULT '',
  `completedate` DATE NULL DEFAULT NULL,
  `cost_amt` DOUBLE NULL DEFAULT 0,
  `cur_pt` DOUBLE NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `dc` DOUBLE NULL DEFAULT 0,
  `dealdate` DATE NULL DEFAULT NULL,
  `dealidx` INT NULL DEFAULT 0,
  `fcode` INT NULL DEFAULT 0,
  `fcomment` TEXT NULL DEFAULT '',
  `fname` VARCHAR(100) NULL DEFAULT '',
  `gcode` INT NULL DEFAULT 0,
  `hidden` TINYINT(1) NULL DEFAULT 0,
  `input_type` INT NULL DEFAULT 0,
  `m_remarks` TEXT NULL DEFAULT '',
  `molit_imprmn_no` VARCHAR(100) NULL DEFAULT '',
  `molit_recept_upd_sn` VARCHAR(100) NULL DEFAULT '',
  `molit_resultcode` VARCHAR(100) NULL DEFAULT '',
  `molit_resultdetail` VARCHAR(100) NULL DEFAULT '',
  `molit_upd_code` VARCHAR(100) NULL DEFAULT '',
  `molit_upd_reason` VARCHAR(100) NULL DEFAULT '',
  `ocode` INT NULL DEFAULT 0,
  `origin_midx` INT NULL DEFAULT 0,
  `origin_seq` INT NULL DEFAULT 0,
  `pcode` INT NULL DEFAULT 0,
  `pname` VARCHAR(100) NULL DEFAULT '',
  `pnorm` VARCHAR(100) NULL DEFAULT '',
  `price` DOUBLE NULL DEFAULT 0,
  `pricetype` VARCHAR(100) NULL DEFAULT '',
  `pstate` INT NULL DEFAULT 0,
  `punit` VARCHAR(100) NULL DEFAULT '',
  `qty` DOUBLE NULL DEFAULT 0,
  `receipt_yn` TINYINT(1) NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `saleprice` DOUBLE NULL DEFAULT 0,
  `savepoint` DOUBLE NULL DEFAULT 0,
  `scode` INT NULL DEFAULT 0,
  `seq_line` INT NULL DEFAULT 0,
  `shop_type` INT NULL DEFAULT 0,
  `slip_type` INT NULL DEFAULT 0,
  `subseq` INT NULL DEFAULT 0,
  `sup_amt` DOUBLE NULL DEFAULT 0,
  `tax_type` INT NULL DEFAULT 0,
  `taxno` INT NULL DEFAULT NULL,
  `tot_amt` DOUBLE NULL DEFAULT 0,
  `unit_det` VARCHAR(100) NULL DEFAULT '',
  `usepoint` DOUBLE NULL DEFAULT 0,
  `v_type` BIGINT NULL DEFAULT 0,
  `vat` DOUBLE NULL DEFAULT 0,
  PRIMARY KEY (`midx`, `seq`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `buy_d_set` (
  `midx` INT NOT NULL,
  `seq` INT NOT NULL,
  `pcode` INT NOT NULL,
  `cost_amt` DOUBLE NULL DEFAULT 0,
  `qty` DOUBLE NULL DEFAULT 0,
  PRIMARY KEY (`midx`, `seq`, `pcode`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `buy_h_tax_d` (
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `dealdate` DATE NULL DEFAULT NULL,
  `h_addr` VARCHAR(100) NULL DEFAULT '',
  `h_addr_add` VARCHAR(100) NULL DEFAULT '',
  `h_appv_no` VARCHAR(100) NULL DEFAULT '',
  `h_appv_no_t` VARCHAR(100) NULL DEFAULT '',
  `h_ceo_name` VARCHAR(100) NULL DEFAULT '',
  `h_ceo_name_add` VARCHAR(100) NULL DEFAULT '',
  `h_clsnm` VARCHAR(100) NULL DEFAULT '',
  `h_comp_name` VARCHAR(100) NULL DEFAULT '',
  `h_comp_name_add` VARCHAR(100) NULL DEFAULT '',
  `h_comp_sn` VARCHAR(100) NULL DEFAULT '',
  `h_comp_sn_add` VARCHAR(100) NULL DEFAULT '',
  `h_email` VARCHAR(100) NULL DEFAULT '',
  `h_email_add` VARCHAR(100) NULL DEFAULT '',
  `h_isntype` INT NULL DEFAULT 0,
  `h_issuedate` DATE NULL DEFAULT NULL,
  `h_kind` VARCHAR(100) NULL DEFAULT '',
  `h_kndnm` VARCHAR(100) NULL DEFAULT '',
  `h_pname` VARCHAR(100) NULL DEFAULT '',
  `h_recved_yn` TINYINT NULL DEFAULT 0,
  `h_remarks` VARCHAR(100) NULL DEFAULT '',
  `h_sub_comp_sn` VARCHAR(100) NULL DEFAULT '',
  `h_sub_comp_sn_add` VARCHAR(100) NULL DEFAULT '',
  `h_sup_amt` DOUBLE NULL DEFAULT 0,
  `h_tax_type` INT NULL DEFAULT 0,
  `h_tot_amt` DOUBLE NULL DEFAULT 0,
  `h_transdate` DATE NULL DEFAULT NULL,
  `h_vat` DOUBLE NULL DEFAULT 0,
  `h_writedate` DATE NULL DEFAULT NULL,
  `pname` VARCHAR(100) NULL DEFAULT '',
  `price` DOUBLE NULL DEFAULT 0,
  `qty` DOUBLE NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `seq` INT NULL DEFAULT 0,
  `sup_amt` DOUBLE NULL DEFAULT 0,
  `vat` DOUBLE NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `buy_h_tax_m` (
  `h_addr_add` VARCHAR(100) NULL DEFAULT '',
  `h_appv_no` VARCHAR(100) NULL DEFAULT '',
  `h_biz_item` VARCHAR(100) NULL DEFAULT '',
  `h_biz_item_add` VARCHAR(100) NULL DEFAULT '',
  `h_biz_status` VARCHAR(100) NULL DEFAULT '',
  `h_biz_status_add` VARCHAR(100) NULL DEFAULT '',
  `h_ceo_name_add` VARCHAR(100) NULL DEFAULT '',
  `h_changereason` VARCHAR(100) NULL DEFAULT '',
  `h_comp_name_add` VARCHAR(100) NULL DEFAULT '',
  `h_comp_sn_add` VARCHAR(100) NULL DEFAULT '',
  `h_pname` VARCHAR(100) NULL DEFAULT '',
  `h_remarks` VARCHAR(100) NULL DEFAULT '',
  `h_sub_comp_sn_add` VARCHAR(100) NULL DEFAULT '',
  `h_sup_amt` DOUBLE NULL DEFAULT 0,
  `h_tot_amt` DOUBLE NULL DEFAULT 0,
  `h_vat` DOUBLE NULL DEFAULT 0,
  `h_writedate` DATE NULL DEFAULT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `buy_log` (
  `logno` INT NOT NULL AUTO_INCREMENT,
  `part` TINYINT NOT NULL,
  `app_code` INT NULL DEFAULT 0,
  `app_ver` VARCHAR(100) NULL DEFAULT '',
  `autodelyn` TINYINT NULL DEFAULT 0,
  `car_code` INT NULL DEFAULT 0,
  `ccode` INT NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `dc` DOUBLE NULL DEFAULT 0,
  `dealdate` DATE NULL DEFAULT NULL,
  `fcode` INT NULL DEFAULT 0,
  `input_type` INT NULL DEFAULT 0,
  `midx` INT NULL DEFAULT 0,
  `ocode` INT NULL DEFAULT 0,
  `pc_ip` VARCHAR(100) NULL DEFAULT '',
  `pc_mac` VARCHAR(100) NULL DEFAULT '',
  `pc_name` VARCHAR(100) NULL DEFAULT '',
  `pcode` INT NULL DEFAULT 0,
  `pnorm` VARCHAR(100) NULL DEFAULT '',
  `price` DOUBLE NULL DEFAULT 0,
  `qty` DOUBLE NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `scode` INT NULL DEFAULT 0,
  `seq` INT NULL DEFAULT 0,
  `slip_data_created` DATETIME NULL DEFAULT NULL,
  `slip_data_creator` INT NULL DEFAULT 0,
  `sup_amt` DOUBLE NULL DEFAULT 0,
  `tot_amt` DOUBLE NULL DEFAULT 0,
  `vat` DOUBLE NULL DEFAULT 0,
  PRIMARY KEY (`logno`, `part`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `buy_m` (
  `midx` INT NOT NULL AUTO_INCREMENT,
  `acnt_stat` INT NULL DEFAULT 0,
  `add_repair_yn` TINYINT NULL DEFAULT 0,
  `amount` DOUBLE NULL DEFAULT 0,
  `arrear` DOUBLE NULL DEFAULT 0,
  `begin_arrear` DOUBLE NULL DEFAULT 0,
  `begin_pt` DOUBLE NULL DEFAULT 0,
  `begin_recvbl` DOUBLE NULL DEFAULT 0,
  `bizmoa_code` INT NULL DEFAULT NULL,
  `buyprice` DOUBLE NULL DEFAULT 0,
  `car_code` INT NULL DEFAULT 0,
  `car_number` VARCHAR(100) NULL DEFAULT '',
  `ccode` INT NULL DEFAULT 0,
  `charge_code` INT NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `dc` DOUBLE NULL DEFAULT 0,
  `dealdate` DATE NULL DEFAULT NULL,
  `dealidx` INT NULL DEFAULT 0,
  `dealnum` VARCHAR(50) NULL DEFAULT '',
  `dealseq` INT NULL DEFAULT 0,
  `dealtype` INT NULL DEFAULT 0,
  `deladate` DATE NULL DEFAULT NULL,
  `dlivydate` DATE NULL DEFAULT NULL,
  `gcode` INT NULL DEFAULT 0,
  `input_type` INT NULL DEFAULT 0,
  `issue_dttime` DATETIME NULL DEFAULT NULL,
  `km` DOUBLE NULL DEFAULT 0,
  `ocode` INT NULL DEFAULT 0,
  `ocode_i` INT NULL DEFAULT 0,
  `ocode_o` INT NULL DEFAULT 0,
  `pcode` INT NULL DEFAULT 0,
  `point` DOUBLE NULL DEFAULT 0,
  `pos_close_key` INT NULL DEFAULT 0,
  `pt` DOUBLE NULL DEFAULT 0,
  `receipt_date` DATE NULL DEFAULT NULL,
  `receipt_yn` TINYINT(1) NULL DEFAULT 0,
  `recvbl` DOUBLE NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `savepoint` DOUBLE NULL DEFAULT 0,
  `seq` INT NULL DEFAULT 0,
  `sumval` DOUBLE NULL DEFAULT 0,
  `tot_amt` DOUBLE NULL DEFAULT 0,
  `total` DOUBLE NULL DEFAULT 0,
  `usepoint` DOUBLE NULL DEFAULT 0,
  `yyyymm` INT NULL DEFAULT 0,
  PRIMARY KEY (`midx`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `buy_ord_d` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `name` VARCHAR(100) NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `buy_ord_m` (
  `midx` INT NOT NULL AUTO_INCREMENT,
  `begin_pt` DOUBLE NULL DEFAULT 0,
  `ccode` INT NULL DEFAULT 0,
  `charge_code` INT NULL DEFAULT 0,
  `code` INT NULL DEFAULT 0,
  `code1` VARCHAR(100) NULL DEFAULT '',
  `comp_name` VARCHAR(100) NULL DEFAULT '',
  `consignee_addr_d` VARCHAR(100) NULL DEFAULT '',
  `consignee_addr_m` VARCHAR(100) NULL DEFAULT '',
  `consignee_hpno` VARCHAR(100) NULL DEFAULT '',
  `consignee_name` VARCHAR(100) NULL DEFAULT '',
  `consignee_telno` VARCHAR(100) NULL DEFAULT '',
  `consignee_zipcode` VARCHAR(100) NULL DEFAULT '',
  `cur_pt` DOUBLE NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `deliverydate` DATE NULL DEFAULT NULL,
  `freight_term` INT NULL DEFAULT 0,
  `gcode` INT NULL DEFAULT 0,
  `input_type` INT NULL DEFAULT 0,
  `ocode` INT NULL DEFAULT 0,
  `orddate` DATE NULL DEFAULT NULL,
  `ordstate` INT NULL DEFAULT 0,
  `point` DOUBLE NULL DEFAULT 0,
  `pt` DOUBLE NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `route` INT NULL DEFAULT 0,
  `savepoint` DOUBLE NULL DEFAULT 0,
  `tools_return_user` INT NULL DEFAULT 0,
  `tracking_number` VARCHAR(100) NULL DEFAULT '',
  `transport_msg` VARCHAR(100) NULL DEFAULT '',
  `usepoint` DOUBLE NULL DEFAULT 0,
  `yyyymm` INT NULL DEFAULT 0,
  PRIMARY KEY (`midx`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `buy_tax_d` (
  `midx` INT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `car_category` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `cate1_name` VARCHAR(100) NULL DEFAULT '',
  `cate2_name` VARCHAR(100) NULL DEFAULT '',
  `code2` VARCHAR(100) NULL DEFAULT '',
  `code2_sub` VARCHAR(100) NULL DEFAULT '',
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `lv` INT NULL DEFAULT 0,
  `name` VARCHAR(100) NULL DEFAULT '',
  `parent_code` INT NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `sort` INT NULL DEFAULT 0,
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `car_estimate_d` (
  `midx` INT NOT NULL,
  `seq` INT NOT NULL,
  `comment` TEXT NULL DEFAULT '',
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `dc` DOUBLE NULL DEFAULT 0,
  `fcode` INT NULL DEFAULT 0,
  `fname` VARCHAR(100) NULL DEFAULT '',
  `pname` VARCHAR(100) NULL DEFAULT '',
  `pnorm` VARCHAR(100) NULL DEFAULT '',
  `price` DOUBLE NULL DEFAULT 0,
  `pstate` INT NULL DEFAULT 0,
  `qty` DOUBLE NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `sup_amt` DOUBLE NULL DEFAULT 0,
  `tax_type` INT NULL DEFAULT 0,
  `tot_amt` DOUBLE NULL DEFAULT 0,
  `v_type` BIGINT NULL DEFAULT 0,
  `vat` DOUBLE NULL DEFAULT 0,
  `wseq` INT NULL DEFAULT 0,
  PRIMARY KEY (`midx`, `seq`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `car_estimate_m` (
  `midx` INT NOT NULL AUTO_INCREMENT,
  `car_code` INT NULL DEFAULT 0,
  `ccode` INT NULL DEFAULT 0,
  `check_insurance` TINYINT NULL DEFAULT 0,
  `check_normal` TINYINT NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `deal_state` INT NULL DEFAULT 0,
  `estidate` DATE NULL DEFAULT NULL,
  `km` DOUBLE NULL DEFAULT 0,
  `ocode` INT NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `title` VARCHAR(100) NULL DEFAULT '',
  `vattype` INT NULL DEFAULT 0,
  PRIMARY KEY (`midx`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `car_estimate_w` (
  `midx` INT NOT NULL,
  `seq` INT NOT NULL,
  `wseq` INT NOT NULL,
  `comment` TEXT NULL DEFAULT '',
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `dc` DOUBLE NULL DEFAULT 0,
  `fname` VARCHAR(100) NULL DEFAULT '',
  `ftotal` DOUBLE NULL DEFAULT 0,
  `pcode` INT NULL DEFAULT 0,
  `pname` VARCHAR(100) NULL DEFAULT '',
  `pnorm` VARCHAR(100) NULL DEFAULT '',
  `price` DOUBLE NULL DEFAULT 0,
  `pstate` INT NULL DEFAULT 0,
  `punit` VARCHAR(100) NULL DEFAULT '',
  `qty` DOUBLE NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `sup_amt` DOUBLE NULL DEFAULT 0,
  `tax_type` INT NULL DEFAULT 0,
  `tot_amt` DOUBLE NULL DEFAULT 0,
  `total` DOUBLE NULL DEFAULT 0,
  `v_type` BIGINT NULL DEFAULT 0,
  `vat` DOUBLE NULL DEFAULT 0,
  PRIMARY KEY (`midx`, `seq`, `wseq`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `car_option_category` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `name` VARCHAR(100) NULL DEFAULT '',
  `remarks` TEXT NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `car_workord_d` (
  `midx` INT NOT NULL,
  `seq` INT NOT NULL,
  `comment` TEXT NULL DEFAULT '',
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `dc` DOUBLE NULL DEFAULT 0,
  `fcode` INT NULL DEFAULT 0,
  `fname` VARCHAR(100) NULL DEFAULT '',
  `price` DOUBLE NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `sup_amt` DOUBLE NULL DEFAULT 0,
  `tax_type` INT NULL DEFAULT 0,
  `tot_amt` DOUBLE NULL DEFAULT 0,
  `vat` DOUBLE NULL DEFAULT 0,
  `vendorbigo` VARCHAR(100) NULL DEFAULT '',
  `vendoryn` TINYINT NULL DEFAULT 0,
  PRIMARY KEY (`midx`, `seq`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `car_workord_m` (
  `midx` INT NOT NULL AUTO_INCREMENT,
  `arrivaldate` DATE NULL DEFAULT NULL,
  `car_code` INT NULL DEFAULT 0,
  `ccode` INT NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `dealdate` DATE NULL DEFAULT NULL,
  `difamount` DOUBLE NULL DEFAULT 0,
  `excess` DOUBLE NULL DEFAULT 0,
  `insurancetype` INT NULL DEFAULT 0,
  `ocode` INT NULL DEFAULT 0,
  `outdate` DATE NULL DEFAULT NULL,
  `remarks` TEXT NULL DEFAULT '',
  `workmode` INT NULL DEFAULT 0,
  `worktype` INT NULL DEFAULT 0,
  PRIMARY KEY (`midx`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `car_workord_w` (
  `midx` INT NOT NULL,
  `seq` INT NOT NULL,
  `wseq` INT NOT NULL,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `dc` DOUBLE NULL DEFAULT 0,
  `pcode` INT NULL DEFAULT 0,
  `pname` VARCHAR(100) NULL DEFAULT '',
  `pnorm` VARCHAR(100) NULL DEFAULT '',
  `price` DOUBLE NULL DEFAULT 0,
  `punit` VARCHAR(100) NULL DEFAULT '',
  `qty` DOUBLE NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `scode` INT NULL DEFAULT 0,
  `sup_amt` DOUBLE NULL DEFAULT 0,
  `tax_type` INT NULL DEFAULT 0,
  `tot_amt` DOUBLE NULL DEFAULT 0,
  `vat` DOUBLE NULL DEFAULT 0,
  PRIMARY KEY (`midx`, `seq`, `wseq`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `cashbook` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `acntcode` INT NULL DEFAULT 0,
  `b_logcode` INT NULL DEFAULT 0,
  `cname` VARCHAR(100) NULL DEFAULT '',
  `ctype` INT NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `detail` TEXT NULL DEFAULT '',
  `income` DOUBLE NULL DEFAULT 0,
  `input1_type` INT NULL DEFAULT 0,
  `ocode` INT NULL DEFAULT 0,
  `outlay` DOUBLE NULL DEFAULT 0,
  `sdate` DATE NULL DEFAULT NULL,
  `subcode` INT NULL DEFAULT 0,
  `transfer` INT NULL DEFAULT 0,
  `uname` VARCHAR(100) NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `cashbook_accounts` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `hidden` TINYINT(1) NULL DEFAULT 0,
  `name` VARCHAR(100) NULL DEFAULT '',
  `remarks` TEXT NULL DEFAULT '',
  `section` INT NULL DEFAULT 0,
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `code_dict_category` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `name` VARCHAR(100) NULL DEFAULT '',
  `remarks` TEXT NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `code_dictionary` (
  `cate_code` INT NOT NULL,
  `code` INT NOT NULL,
  `hidden` TINYINT(1) NULL DEFAULT 0,
  `lang_code` VARCHAR(100) NULL DEFAULT '',
  `name` VARCHAR(100) NULL DEFAULT '',
  `remarks` TEXT NULL DEFAULT '',
  PRIMARY KEY (`cate_code`, `code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `connection_list` (
  `conn_id` INT NOT NULL AUTO_INCREMENT,
  `app_code` INT NULL DEFAULT 0,
  `app_ver` VARCHAR(100) NULL DEFAULT '',
  `emp_code` INT NULL DEFAULT 0,
  `login_dttm` DATETIME NULL DEFAULT NULL,
  `pc_ip` VARCHAR(100) NULL DEFAULT '',
  `pc_mac` VARCHAR(100) NULL DEFAULT '',
  `pc_name` VARCHAR(100) NULL DEFAULT '',
  PRIMARY KEY (`conn_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `credit_card` (
  `nidx` INT NOT NULL AUTO_INCREMENT,
  `biztype` INT NULL DEFAULT 0,
  `cardnumber` VARCHAR(100) NULL DEFAULT '',
  `co_name` VARCHAR(100) NULL DEFAULT '',
  `comp_sn` VARCHAR(100) NULL DEFAULT '',
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `fee` DOUBLE NULL DEFAULT 0,
  `hidden` TINYINT(1) NULL DEFAULT 0,
  `name` VARCHAR(100) NULL DEFAULT '',
  `ocode` INT NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `setday` INT NULL DEFAULT 0,
  PRIMARY KEY (`nidx`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `customer_begin` (
  `begin_recvbl` DOUBLE NULL DEFAULT 0,
  `ccode` INT NULL DEFAULT 0,
  `yyyymm` INT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `customer_begin_balance` (
  `amount` DOUBLE NULL DEFAULT 0,
  `begin_arrear` DOUBLE NULL DEFAULT 0,
  `begin_pt` DOUBLE NULL DEFAULT 0,
  `begin_recvbl` DOUBLE NULL DEFAULT 0,
  `ccode` INT NULL DEFAULT 0,
  `code` INT NULL DEFAULT 0,
  `code1` VARCHAR(100) NULL DEFAULT '',
  `comp_name` VARCHAR(100) NULL DEFAULT '',
  `cur_pt` DOUBLE NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `dc` DOUBLE NULL DEFAULT 0,
  `dealdate` DATE NULL DEFAULT NULL,
  `midx` INT NULL DEFAULT 0,
  `ocode` INT NULL DEFAULT 0,
  `point` DOUBLE NULL DEFAULT 0,
  `pt` DOUBLE NULL DEFAULT 0,
  `recvbl` DOUBLE NULL DEFAULT 0,
  `savepoint` DOUBLE NULL DEFAULT 0,
  `sumval` DOUBLE NULL DEFAULT 0,
  `usepoint` DOUBLE NULL DEFAULT 0,
  `yyyymm` INT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `customer_car` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `car_cate_code` INT NULL DEFAULT 0,
  `car_origin` INT NULL DEFAULT 0,
  `cc` INT NULL DEFAULT 0,
  `ccode` INT NULL DEFAULT 0,
  `color_code` INT NULL DEFAULT 0,
  `color_name` VARCHAR(100) NULL DEFAULT '',
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `dealdate` DATE NULL DEFAULT NULL,
  `gear` INT NULL DEFAULT 0,
  `hidden` TINYINT(1) NULL DEFAULT 0,
  `name` VARCHAR(100) NULL DEFAULT '',
  `number` VARCHAR(100) NULL DEFAULT '',
  `number2` VARCHAR(100) NULL DEFAULT '',
  `remarks` TEXT NULL DEFAULT '',
  `year` INT NULL DEFAULT 0,
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `customer_car_insurance` (
  `age_agree` INT NULL DEFAULT 0,
  `car_code` INT NULL DEFAULT 0,
  `ccode` INT NULL DEFAULT 0,
  `check_lastday` DATE NULL DEFAULT NULL,
  `daemul` TINYINT(1) NULL DEFAULT 0,
  `dain` TINYINT(1) NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `driver_agree` INT NULL DEFAULT 0,
  `inc_code` INT NULL DEFAULT 0,
  `insu_amount` DOUBLE NULL DEFAULT 0,
  `insu_payment_amount` DOUBLE NULL DEFAULT 0,
  `insu_payment_method` VARCHAR(100) NULL DEFAULT '',
  `insulastday` DATE NULL DEFAULT NULL,
  `jacha` TINYINT(1) NULL DEFAULT 0,
  `jason` TINYINT(1) NULL DEFAULT 0,
  `liabinsuday` DATE NULL DEFAULT NULL,
  `must` TINYINT(1) NULL DEFAULT 0,
  `notinsu` TINYINT(1) NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `customer_car_options` (
  `car_code` INT NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `opt_code` INT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `customer_category` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `ccode` INT NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `midx` INT NULL DEFAULT 0,
  `name` VARCHAR(100) NULL DEFAULT '',
  `remarks` TEXT NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `customer_category2` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `name` VARCHAR(100) NULL DEFAULT '',
  `remarks` TEXT NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `customer_category3` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `name` VARCHAR(100) NULL DEFAULT '',
  `remarks` TEXT NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `customer_category_valsalin` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `cate_name` VARCHAR(100) NULL DEFAULT '',
  `hidden` TINYINT(1) NULL DEFAULT 0,
  `name` VARCHAR(100) NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `customer_contact` (
  `seq` INT NOT NULL,
  `ccode` INT NOT NULL,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `dept_nm` VARCHAR(100) NULL DEFAULT '',
  `duty` VARCHAR(100) NULL DEFAULT '',
  `email` VARCHAR(100) NULL DEFAULT '',
  `faxno` VARCHAR(100) NULL DEFAULT '',
  `hpno` VARCHAR(100) NULL DEFAULT '',
  `name` VARCHAR(100) NULL DEFAULT '',
  `remarks` TEXT NULL DEFAULT '',
  `tax_email` VARCHAR(100) NULL DEFAULT '',
  `tax_hpno` VARCHAR(100) NULL DEFAULT '',
  `telno` VARCHAR(100) NULL DEFAULT '',
  `title` VARCHAR(100) NULL DEFAULT '',
  PRIMARY KEY (`seq`, `ccode`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `customer_lock` (
  `ccode` INT NOT NULL,
  `lock_type` INT NOT NULL,
  `locktime` DATETIME NULL DEFAULT NULL,
  `lockuserid` VARCHAR(100) NULL DEFAULT '',
  `lockuuid` VARCHAR(100) NULL DEFAULT '',
  PRIMARY KEY (`ccode`, `lock_type`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `customer_offices` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `addr_d` VARCHAR(100) NULL DEFAULT '',
  `addr_m` VARCHAR(100) NULL DEFAULT '',
  `biz_item` VARCHAR(100) NULL DEFAULT '',
  `biz_status` VARCHAR(100) NULL DEFAULT '',
  `ceo_name` VARCHAR(100) NULL DEFAULT '',
  `comp_name` VARCHAR(100) NULL DEFAULT '',
  `comp_sn` VARCHAR(100) NULL DEFAULT '',
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `email` VARCHAR(100) NULL DEFAULT '',
  `faxno` VARCHAR(100) NULL DEFAULT '',
  `hidden` TINYINT(1) NULL DEFAULT 0,
  `hpno` VARCHAR(100) NULL DEFAULT '',
  `opendate` DATE NULL DEFAULT NULL,
  `remarks` TEXT NULL DEFAULT '',
  `sub_comp_sn` VARCHAR(100) NULL DEFAULT '',
  `tax_charge_email` VARCHAR(100) NULL DEFAULT '',
  `tax_charge_hpno` VARCHAR(100) NULL DEFAULT '',
  `tax_charge_name` VARCHAR(100) NULL DEFAULT '',
  `taxptype` INT NULL DEFAULT 0,
  `telno1` VARCHAR(100) NULL DEFAULT '',
  `telno2` VARCHAR(100) NULL DEFAULT '',
  `vattype` INT NULL DEFAULT 0,
  `zipcode` VARCHAR(100) NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `customers` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `addr_d` VARCHAR(100) NULL DEFAULT '',
  `addr_m` VARCHAR(100) NULL DEFAULT '',
  `arrear` DOUBLE NULL DEFAULT 0,
  `bankbook_code_buy` INT NULL DEFAULT 0,
  `bankbook_code_sale` INT NULL DEFAULT 0,
  `begin_arrear` DOUBLE NULL DEFAULT 0,
  `begin_pt` DOUBLE NULL DEFAULT 0,
  `begin_recvbl` DOUBLE NULL DEFAULT 0,
  `biz_item` VARCHAR(100) NULL DEFAULT '',
  `biz_status` VARCHAR(100) NULL DEFAULT '',
  `biztype` INT NULL DEFAULT 0,
  `buy_dcrate` DOUBLE NULL DEFAULT 0,
  `buy_price_no` INT NULL DEFAULT 0,
  `ccode` INT NULL DEFAULT 0,
  `ceo_name` VARCHAR(100) NULL DEFAULT '',
  `charge_code` INT NULL DEFAULT 0,
  `charge_code2` INT NULL DEFAULT 0,
  `cnt` INT NULL DEFAULT 0,
  `code1` VARCHAR(100) NULL DEFAULT '',
  `code2` VARCHAR(100) NULL DEFAULT '',
  `comp_alias` VARCHAR(100) NULL DEFAULT '',
  `comp_name` VARCHAR(100) NULL DEFAULT '',
  `comp_sn` VARCHAR(100) NULL DEFAULT '',
  `cur_arrear` DOUBLE NULL DEFAULT 0,
  `cur_pt` DOUBLE NULL DEFAULT 0,
  `cur_recvbl` DOUBLE NULL DEFAULT 0,
  `cus_id` VARCHAR(100) NULL DEFAULT '',
  `cus_passwd` VARCHAR(100) NULL DEFAULT NULL,
  `cust_accountholder` VARCHAR(100) NULL DEFAULT '',
  `cust_bank_remarks` VARCHAR(100) NULL DEFAULT '',
  `cust_bankbook` VARCHAR(100) NULL DEFAULT '',
  `cust_bankcode` VARCHAR(100) NULL DEFAULT '',
  `cust_buy_code_d` INT NULL DEFAULT 0,
  `cust_cate2_code` INT NULL DEFAULT 0,
  `cust_cate3_code` INT NULL DEFAULT 0,
  `cust_cate_code` INT NULL DEFAULT 0,
  `cust_ocode` INT NULL DEFAULT 0,
  `custshare` TINYINT(1) NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `dealtype` INT NULL DEFAULT 0,
  `deliverysaleyn` TINYINT(1) NULL DEFAULT 0,
  `email` VARCHAR(100) NULL DEFAULT '',
  `faxno` VARCHAR(100) NULL DEFAULT '',
  `han_deposit_amt` DOUBLE NULL DEFAULT 0,
  `hidden` TINYINT(1) NULL DEFAULT 0,
  `hpno` VARCHAR(100) NULL DEFAULT '',
  `limit_amt` DOUBLE NULL DEFAULT 0,
  `limit_amt_off_yn` TINYINT(1) NULL DEFAULT 0,
  `login_id` VARCHAR(100) NULL DEFAULT '',
  `login_passwd` VARCHAR(100) NULL DEFAULT NULL,
  `main_yn` TINYINT(1) NULL DEFAULT 0,
  `memo` TEXT NULL DEFAULT '',
  `midx` INT NULL DEFAULT 0,
  `min_order_amt` DOUBLE NULL DEFAULT 0,
  `name` VARCHAR(100) NULL DEFAULT '',
  `nidx` INT NULL DEFAULT 0,
  `ocode` INT NULL DEFAULT 0,
  `opendate` DATE NULL DEFAULT NULL,
  `pcode` INT NULL DEFAULT 0,
  `pic1` LONGBLOB NULL DEFAULT NULL,
  `pic2` LONGBLOB NULL DEFAULT NULL,
  `pic3` LONGBLOB NULL DEFAULT NULL,
  `print_recvbl` TINYINT NULL DEFAULT 0,
  `pt` DOUBLE NULL DEFAULT 0,
  `pt_card` DOUBLE NULL DEFAULT 0,
  `pt_cash` DOUBLE NULL DEFAULT 0,
  `pt_index` DOUBLE NULL DEFAULT 0,
  `quickorder_id` VARCHAR(100) NULL DEFAULT '',
  `quickorder_passwd` VARCHAR(100) NULL DEFAULT NULL,
  `recvbl` DOUBLE NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `sale_dcrate` DOUBLE NULL DEFAULT 0,
  `sale_price_no` INT NULL DEFAULT 0,
  `savepoint` DOUBLE NULL DEFAULT 0,
  `settlement_day` INT NULL DEFAULT 0,
  `smsnonuse` TINYINT(1) NULL DEFAULT 0,
  `sub_comp_sn` VARCHAR(100) NULL DEFAULT '',
  `tax_charge_email` VARCHAR(100) NULL DEFAULT '',
  `tax_charge_email2` VARCHAR(100) NULL DEFAULT '',
  `tax_charge_hpno` VARCHAR(100) NULL DEFAULT '',
  `tax_charge_hpno2` VARCHAR(100) NULL DEFAULT '',
  `tax_charge_main_add_bigo1` VARCHAR(100) NULL DEFAULT '',
  `tax_charge_main_add_bigo2` VARCHAR(100) NULL DEFAULT '',
  `tax_charge_main_add_bigo3` VARCHAR(100) NULL DEFAULT '',
  `tax_charge_main_add_bigo4` VARCHAR(100) NULL DEFAULT '',
  `tax_charge_main_add_email1` VARCHAR(100) NULL DEFAULT '',
  `tax_charge_main_add_email2` VARCHAR(100) NULL DEFAULT '',
  `tax_charge_main_add_email3` VARCHAR(100) NULL DEFAULT '',
  `tax_charge_main_add_email4` VARCHAR(100) NULL DEFAULT '',
  `tax_charge_main_base` INT NULL DEFAULT 0,
  `tax_charge_name` VARCHAR(100) NULL DEFAULT '',
  `tax_charge_name2` VARCHAR(100) NULL DEFAULT '',
  `tax_charge_sub_add_bigo1` VARCHAR(100) NULL DEFAULT '',
  `tax_charge_sub_add_bigo2` VARCHAR(100) NULL DEFAULT '',
  `tax_charge_sub_add_bigo3` VARCHAR(100) NULL DEFAULT '',
  `tax_charge_sub_add_bigo4` VARCHAR(100) NULL DEFAULT '',
  `tax_charge_sub_add_email1` VARCHAR(100) NULL DEFAULT '',
  `tax_charge_sub_add_email2` VARCHAR(100) NULL DEFAULT '',
  `tax_charge_sub_add_email3` VARCHAR(100) NULL DEFAULT '',
  `tax_charge_sub_add_email4` VARCHAR(100) NULL DEFAULT '',
  `tax_charge_sub_base` INT NULL DEFAULT 0,
  `taxptype` INT NULL DEFAULT 0,
  `telno` VARCHAR(100) NULL DEFAULT '',
  `telno2` VARCHAR(100) NULL DEFAULT '',
  `telno3` VARCHAR(100) NULL DEFAULT '',
  `telno4` VARCHAR(100) NULL DEFAULT '',
  `tot_amt` DOUBLE NULL DEFAULT 0,
  `tradestop_yn` TINYINT(1) NULL DEFAULT 0,
  `update_version` INT NULL DEFAULT 0,
  `usequickorder` INT NULL DEFAULT 0,
  `user_define1` VARCHAR(100) NULL DEFAULT '',
  `user_define2` VARCHAR(100) NULL DEFAULT '',
  `user_define3` VARCHAR(100) NULL DEFAULT '',
  `user_define4` VARCHAR(100) NULL DEFAULT '',
  `user_define5` VARCHAR(100) NULL DEFAULT '',
  `user_define6` VARCHAR(100) NULL DEFAULT '',
  `user_define7` VARCHAR(100) NULL DEFAULT '',
  `user_define8` VARCHAR(100) NULL DEFAULT '',
  `usesmartphone` INT NULL DEFAULT 0,
  `vattype` INT NULL DEFAULT 0,
  `yyyymm` INT NULL DEFAULT 0,
  `zipcode` VARCHAR(100) NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `customers_h_sync2` (
  `ccode` INT NULL DEFAULT 0,
  `comp_sn` VARCHAR(100) NULL DEFAULT '',
  `custname` VARCHAR(100) NULL DEFAULT ''
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `customers_log` (
  `after_data` TEXT NULL DEFAULT '',
  `app_code` INT NULL DEFAULT 0,
  `app_ver` VARCHAR(100) NULL DEFAULT '',
  `before_data` TEXT NULL DEFAULT '',
  `ccode` INT NULL DEFAULT 0,
  `change` TEXT NULL DEFAULT '',
  `colums` TEXT NULL DEFAULT '',
  `cur_arrear` DOUBLE NULL DEFAULT 0,
  `cur_pt` DOUBLE NULL DEFAULT 0,
  `cur_recvbl` DOUBLE NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `methodname` VARCHAR(100) NULL DEFAULT '',
  `part` TINYINT NULL DEFAULT 0,
  `passwd` VARCHAR(100) NULL DEFAULT '',
  `pc_ip` VARCHAR(100) NULL DEFAULT '',
  `pc_mac` VARCHAR(100) NULL DEFAULT '',
  `pc_name` VARCHAR(100) NULL DEFAULT '',
  `pic` LONGBLOB NULL DEFAULT NULL,
  `remarks` TEXT NULL DEFAULT '',
  `windowname` VARCHAR(100) NULL DEFAULT ''
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `customers_s` (
  `ccode` INT NULL DEFAULT 0,
  `cur_point` DOUBLE NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `db_version` (
  `code` VARCHAR(20) NOT NULL,
  `ver` INT NULL DEFAULT 0,
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `db_version_history` (
  `code` VARCHAR(20) NULL DEFAULT '',
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `ver` INT NULL DEFAULT 0,
  `ver_name` VARCHAR(100) NULL DEFAULT '',
  `worker_pc_name` VARCHAR(100) NULL DEFAULT ''
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `depart` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `hidden` TINYINT(1) NULL DEFAULT 0,
  `name` VARCHAR(100) NULL DEFAULT '',
  `ocode` INT NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `employees` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `addr_d` VARCHAR(100) NULL DEFAULT '',
  `addr_m` VARCHAR(100) NULL DEFAULT '',
  `auth_group_code` INT NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `deptcode` INT NULL DEFAULT 0,
  `email` VARCHAR(100) NULL DEFAULT '',
  `empl_no` VARCHAR(100) NULL DEFAULT '',
  `hidden` TINYINT(1) NULL DEFAULT 0,
  `hpno` VARCHAR(100) NULL DEFAULT '',
  `joindate` DATE NULL DEFAULT NULL,
  `leavedate` DATE NULL DEFAULT NULL,
  `login_id` VARCHAR(100) NULL DEFAULT '',
  `login_passwd` VARCHAR(100) NULL DEFAULT NULL,
  `name` VARCHAR(100) NULL DEFAULT '',
  `ocode` INT NULL DEFAULT 0,
  `rejoindate` DATE NULL DEFAULT NULL,
  `remarks` TEXT NULL DEFAULT '',
  `scode` INT NULL DEFAULT 0,
  `ssn` VARCHAR(100) NULL DEFAULT '',
  `telno` VARCHAR(100) NULL DEFAULT '',
  `zipcode` VARCHAR(100) NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `event_price` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `name` VARCHAR(100) NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `fix_category` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `cate1_name` VARCHAR(100) NULL DEFAULT '',
  `cate2_name` VARCHAR(100) NULL DEFAULT '',
  `code2` VARCHAR(100) NULL DEFAULT '',
  `code2_sub` VARCHAR(100) NULL DEFAULT '',
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `lv` INT NULL DEFAULT 0,
  `name` VARCHAR(100) NULL DEFAULT '',
  `num` INT NULL DEFAULT 0,
  `parent_code` INT NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `sort` INT NULL DEFAULT 0,
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `fix_preset_d` (
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `fcode` INT NULL DEFAULT 0,
  `fix_time` DOUBLE NULL DEFAULT 0,
  `ocode` INT NULL DEFAULT 0,
  `price` DOUBLE NULL DEFAULT 0,
  `tax_type` INT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `fix_preset_m` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `car_origin` INT NULL DEFAULT 0,
  `comment` TEXT NULL DEFAULT '',
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `fix_cate_code` INT NULL DEFAULT 0,
  `hidden` TINYINT(1) NULL DEFAULT 0,
  `name` VARCHAR(100) NULL DEFAULT '',
  `remarks` TEXT NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `fix_preset_set` (
  `pcode` INT NOT NULL,
  `fcode` INT NOT NULL,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `qty` DOUBLE NULL DEFAULT 0,
  `seq` INT NULL DEFAULT 0,
  `set_cnt` DOUBLE NULL DEFAULT 0,
  PRIMARY KEY (`pcode`, `fcode`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `fix_setting` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `day0` INT NULL DEFAULT 0,
  `day1` INT NULL DEFAULT 0,
  `day2` INT NULL DEFAULT 0,
  `day3` INT NULL DEFAULT 0,
  `day4` INT NULL DEFAULT 0,
  `day5` INT NULL DEFAULT 0,
  `day6` INT NULL DEFAULT 0,
  `end_time` VARCHAR(100) NULL DEFAULT '',
  `hidden` TINYINT(1) NULL DEFAULT 0,
  `interval` INT NULL DEFAULT 0,
  `interval_cnt` INT NULL DEFAULT 0,
  `name` VARCHAR(100) NULL DEFAULT '',
  `remarks` TEXT NULL DEFAULT '',
  `start_time` VARCHAR(100) NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `fix_setting_except` (
  `setting_code` INT NOT NULL,
  `seq` INT NOT NULL,
  `autoyn` TINYINT(1) NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `except_date` DATE NULL DEFAULT NULL,
  `remarks` TEXT NULL DEFAULT '',
  PRIMARY KEY (`setting_code`, `seq`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `han_event_dc` (
  `nidx` INT NOT NULL AUTO_INCREMENT,
  `end_date` DATE NULL DEFAULT NULL,
  `hidden` TINYINT(1) NULL DEFAULT 0,
  `name` VARCHAR(100) NULL DEFAULT '',
  `start_date` DATE NULL DEFAULT NULL,
  PRIMARY KEY (`nidx`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `han_event_x_office` (
  `nidx` INT NULL DEFAULT 0,
  `ocode` INT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `han_event_x_product` (
  `nidx` INT NULL DEFAULT 0,
  `pcode` INT NULL DEFAULT 0,
  `price` DOUBLE NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `insurance` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `name` VARCHAR(100) NULL DEFAULT '',
  `remarks` TEXT NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `molit_work_id` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `name` VARCHAR(100) NULL DEFAULT '',
  `work_id` VARCHAR(100) NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `multi_price` (
  `nidx` INT NOT NULL AUTO_INCREMENT,
  `baseprice` DOUBLE NULL DEFAULT 0,
  `biztype` INT NULL DEFAULT 0,
  `buyprice` DOUBLE NULL DEFAULT 0,
  `code2` VARCHAR(100) NULL DEFAULT '',
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `norm` VARCHAR(100) NULL DEFAULT '',
  `ocode` INT NULL DEFAULT 0,
  `packqty` INT NULL DEFAULT 0,
  `pce_bcode1` VARCHAR(100) NULL DEFAULT '',
  `pcode` INT NULL DEFAULT 0,
  `percent` DOUBLE NULL DEFAULT 0,
  `price` DOUBLE NULL DEFAULT 0,
  `price_type` DOUBLE NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `saleprice` DOUBLE NULL DEFAULT 0,
  `seq` INT NULL DEFAULT 0,
  PRIMARY KEY (`nidx`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `multi_price_name` (
  `biztype` INT NULL DEFAULT 0,
  `pricename` VARCHAR(100) NULL DEFAULT '',
  `seq` INT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `ocustlink` (
  `ccode` INT NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `ocode_from` INT NULL DEFAULT 0,
  `ocode_to` INT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `office_category` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `name` VARCHAR(100) NULL DEFAULT '',
  `remarks` TEXT NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `office_x_car_category` (
  `car_cate_code` INT NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `lv` INT NULL DEFAULT 0,
  `ocode` INT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `office_x_fix_category` (
  `lv` INT NULL DEFAULT 0,
  `ocode` INT NULL DEFAULT 0,
  `prod_cate_code` INT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `office_x_storehouse` (
  `ocode` INT NULL DEFAULT 0,
  `pcode` INT NULL DEFAULT 0,
  `scode` INT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `offices` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `addr_d` VARCHAR(100) NULL DEFAULT '',
  `addr_m` VARCHAR(100) NULL DEFAULT '',
  `baseprice` DOUBLE NULL DEFAULT 0,
  `biz_item` VARCHAR(100) NULL DEFAULT '',
  `biz_status` VARCHAR(100) NULL DEFAULT '',
  `buyprice` DOUBLE NULL DEFAULT 0,
  `ceo_name` VARCHAR(100) NULL DEFAULT '',
  `code1` VARCHAR(100) NULL DEFAULT '',
  `code2` VARCHAR(100) NULL DEFAULT '',
  `color_code` INT NULL DEFAULT 0,
  `comp_name` VARCHAR(100) NULL DEFAULT '',
  `comp_sn` VARCHAR(100) NULL DEFAULT '',
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `email` VARCHAR(100) NULL DEFAULT '',
  `faxno` VARCHAR(100) NULL DEFAULT '',
  `fix_code` INT NULL DEFAULT 0,
  `hidden` TINYINT(1) NULL DEFAULT 0,
  `hpno` VARCHAR(100) NULL DEFAULT '',
  `imprmn_entnum` VARCHAR(100) NULL DEFAULT '',
  `name` VARCHAR(100) NULL DEFAULT '',
  `norm` VARCHAR(100) NULL DEFAULT '',
  `ocode` INT NULL DEFAULT 0,
  `office_cate_code` INT NULL DEFAULT 0,
  `opendate` DATE NULL DEFAULT NULL,
  `price` DOUBLE NULL DEFAULT 0,
  `prod_cate_code` INT NULL DEFAULT 0,
  `qty` DOUBLE NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `sale_charge_code` INT NULL DEFAULT 0,
  `saleprice` DOUBLE NULL DEFAULT 0,
  `seal_img1` LONGBLOB NULL DEFAULT NULL,
  `seal_img1_type` VARCHAR(50) NULL DEFAULT '',
  `sub_comp_sn` VARCHAR(100) NULL DEFAULT '',
  `tax_charge_email` VARCHAR(100) NULL DEFAULT '',
  `tax_charge_hpno` VARCHAR(100) NULL DEFAULT '',
  `tax_charge_name` VARCHAR(100) NULL DEFAULT '',
  `telno1` VARCHAR(100) NULL DEFAULT '',
  `telno2` VARCHAR(100) NULL DEFAULT '',
  `zipcode` VARCHAR(100) NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `options` (
  `optname` VARCHAR(100) NOT NULL,
  `addon_` VARCHAR(100) NULL DEFAULT '',
  `optvalue` TEXT NULL DEFAULT '',
  PRIMARY KEY (`optname`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `payment` (
  `nidx` INT NOT NULL AUTO_INCREMENT,
  `accountbook_code` INT NULL DEFAULT 0,
  `amount` DOUBLE NULL DEFAULT 0,
  `approvaltype` INT NULL DEFAULT 0,
  `arrear` DOUBLE NULL DEFAULT 0,
  `b_logcode` INT NULL DEFAULT 0,
  `bankbook_code` INT NULL DEFAULT 0,
  `begin_arrear` DOUBLE NULL DEFAULT 0,
  `begin_pt` DOUBLE NULL DEFAULT 0,
  `begin_recvbl` DOUBLE NULL DEFAULT 0,
  `bf_recvbl_back` VARCHAR(100) NULL DEFAULT '',
  `bf_recvbl_back_office` VARCHAR(100) NULL DEFAULT '',
  `bizmoa_code` INT NULL DEFAULT NULL,
  `cancel_flag` TINYINT(1) NULL DEFAULT 0,
  `car_code` INT NULL DEFAULT 0,
  `card_code` INT NULL DEFAULT 0,
  `ccode` INT NULL DEFAULT 0,
  `changemoney` DOUBLE NULL DEFAULT 0,
  `charge_code` INT NULL DEFAULT 0,
  `code` INT NULL DEFAULT 0,
  `code1` VARCHAR(100) NULL DEFAULT '',
  `comp_name` VARCHAR(100) NULL DEFAULT '',
  `complexnum` VARCHAR(100) NULL DEFAULT '',
  `cur_pt` DOUBLE NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `dc` DOUBLE NULL DEFAULT 0,
  `dealdate` DATE NULL DEFAULT NULL,
  `dealidx` INT NULL DEFAULT 0,
  `dealidx2` INT NULL DEFAULT 0,
  `dealnum_recv` VARCHAR(100) NULL DEFAULT '',
  `dealtype` INT NULL DEFAULT 0,
  `depositor_name` VARCHAR(100) NULL DEFAULT '',
  `expiredate` DATE NULL DEFAULT NULL,
  `fcomment` TEXT NULL DEFAULT '',
  `fee` DOUBLE NULL DEFAULT 0,
  `fname` VARCHAR(100) NULL DEFAULT '',
  `gcode` INT NULL DEFAULT 0,
  `input_type` INT NULL DEFAULT 0,
  `midx` INT NULL DEFAULT 0,
  `ocode` INT NULL DEFAULT 0,
  `ocode_i` INT NULL DEFAULT 0,
  `ocode_o` INT NULL DEFAULT 0,
  `pname` VARCHAR(100) NULL DEFAULT '',
  `pnorm` VARCHAR(100) NULL DEFAULT '',
  `point` DOUBLE NULL DEFAULT 0,
  `pos_close_key` INT NULL DEFAULT 0,
  `pt` DOUBLE NULL DEFAULT 0,
  `recvbl` DOUBLE NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `savepoint` DOUBLE NULL DEFAULT 0,
  `seq` INT NULL DEFAULT 0,
  `subcode` INT NULL DEFAULT 0,
  `submemo` TEXT NULL DEFAULT '',
  `subseq` INT NULL DEFAULT 0,
  `sum_recv` DOUBLE NULL DEFAULT 0,
  `sum_recv_bankbook` DOUBLE NULL DEFAULT 0,
  `sum_recv_card` DOUBLE NULL DEFAULT 0,
  `sum_recv_cash` DOUBLE NULL DEFAULT 0,
  `sum_recvdc` DOUBLE NULL DEFAULT 0,
  `sum_recvtot` DOUBLE NULL DEFAULT 0,
  `sumval` DOUBLE NULL DEFAULT 0,
  `tot_amt` DOUBLE NULL DEFAULT 0,
  `total` DOUBLE NULL DEFAULT 0,
  `usepoint` DOUBLE NULL DEFAULT 0,
  `userstype` VARCHAR(50) NULL DEFAULT '',
  `v_type` BIGINT NULL DEFAULT 0,
  `yyyymm` INT NULL DEFAULT 0,
  PRIMARY KEY (`nidx`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `payment_log` (
  `logno` INT NOT NULL AUTO_INCREMENT,
  `part` TINYINT NOT NULL,
  `amount` DOUBLE NULL DEFAULT 0,
  `app_code` INT NULL DEFAULT 0,
  `app_ver` VARCHAR(100) NULL DEFAULT '',
  `bankbook_code` INT NULL DEFAULT 0,
  `car_code` INT NULL DEFAULT 0,
  `card_code` INT NULL DEFAULT 0,
  `ccode` INT NULL DEFAULT 0,
  `charge_code` INT NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `dc` DOUBLE NULL DEFAULT 0,
  `dealdate` DATE NULL DEFAULT NULL,
  `dealidx` INT NULL DEFAULT 0,
  `dealtype` INT NULL DEFAULT 0,
  `expiredate` DATE NULL DEFAULT NULL,
  `fee` DOUBLE NULL DEFAULT 0,
  `input_type` INT NULL DEFAULT 0,
  `nidx` INT NULL DEFAULT 0,
  `ocode` INT NULL DEFAULT 0,
  `pc_ip` VARCHAR(100) NULL DEFAULT '',
  `pc_mac` VARCHAR(100) NULL DEFAULT '',
  `pc_name` VARCHAR(100) NULL DEFAULT '',
  `remarks` TEXT NULL DEFAULT '',
  `savepoint` DOUBLE NULL DEFAULT 0,
  `slip_data_created` DATETIME NULL DEFAULT NULL,
  `slip_data_creator` INT NULL DEFAULT 0,
  `subcode` INT NULL DEFAULT 0,
  `submemo` TEXT NULL DEFAULT '',
  `total` DOUBLE NULL DEFAULT 0,
  `usepoint` DOUBLE NULL DEFAULT 0,
  PRIMARY KEY (`logno`, `part`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `point_edit` (
  `nidx` INT NOT NULL AUTO_INCREMENT,
  `amount` DOUBLE NULL DEFAULT 0,
  `arrear` DOUBLE NULL DEFAULT 0,
  `begin_arrear` DOUBLE NULL DEFAULT 0,
  `begin_pt` DOUBLE NULL DEFAULT 0,
  `begin_recvbl` DOUBLE NULL DEFAULT 0,
  `ccode` INT NULL DEFAULT 0,
  `code` INT NULL DEFAULT 0,
  `code1` VARCHAR(100) NULL DEFAULT '',
  `comp_name` VARCHAR(100) NULL DEFAULT '',
  `cur_pt` DOUBLE NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `dc` DOUBLE NULL DEFAULT 0,
  `dealdate` DATE NULL DEFAULT NULL,
  `midx` INT NULL DEFAULT 0,
  `ocode` INT NULL DEFAULT 0,
  `ocode_i` INT NULL DEFAULT 0,
  `ocode_o` INT NULL DEFAULT 0,
  `point` DOUBLE NULL DEFAULT 0,
  `pt` DOUBLE NULL DEFAULT 0,
  `recvbl` DOUBLE NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `savepoint` DOUBLE NULL DEFAULT 0,
  `sumval` DOUBLE NULL DEFAULT 0,
  `usepoint` DOUBLE NULL DEFAULT 0,
  `yyyymm` INT NULL DEFAULT 0,
  PRIMARY KEY (`nidx`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `product_buy` (
  `ocode` INT NOT NULL,
  `pcode` INT NOT NULL,
  `ccode` INT NOT NULL,
  `addstore_` VARCHAR(100) NULL DEFAULT '',
  `bowl` VARCHAR(100) NULL DEFAULT '',
  `bowl_jqty` DOUBLE NULL DEFAULT 0,
  `box` VARCHAR(100) NULL DEFAULT '',
  `box_jqty` DOUBLE NULL DEFAULT 0,
  `code` INT NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `jqty` DOUBLE NULL DEFAULT 0,
  `main_yn` TINYINT(1) NULL DEFAULT 0,
  `piece` VARCHAR(100) NULL DEFAULT '',
  `piece_jqty` DOUBLE NULL DEFAULT 0,
  `qty` DOUBLE NULL DEFAULT 0,
  PRIMARY KEY (`ocode`, `pcode`, `ccode`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `product_category` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `cate1_name` VARCHAR(100) NULL DEFAULT '',
  `cate2_name` VARCHAR(100) NULL DEFAULT '',
  `ccode` INT NULL DEFAULT 0,
  `code2` VARCHAR(100) NULL DEFAULT '',
  `code2_sub` VARCHAR(100) NULL DEFAULT '',
  `comp_name` VARCHAR(100) NULL DEFAULT '',
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `lv` INT NULL DEFAULT 0,
  `main_yn` TINYINT(1) NULL DEFAULT 0,
  `name` VARCHAR(100) NULL DEFAULT '',
  `num` INT NULL DEFAULT 0,
  `parent_code` INT NULL DEFAULT 0,
  `prod_cate_code2` INT NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `sort` INT NULL DEFAULT 0,
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `product_category2` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `comp_name` VARCHAR(100) NULL DEFAULT '',
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `name` VARCHAR(100) NULL DEFAULT '',
  `prod_cate_code3` INT NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `product_category3` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `comp_name` VARCHAR(100) NULL DEFAULT '',
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `maker_code` INT NULL DEFAULT 0,
  `name` VARCHAR(100) NULL DEFAULT '',
  `remarks` TEXT NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `product_category_dc` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `name` VARCHAR(100) NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `product_d` (
  `pcode` INT NOT NULL,
  `ocode` INT NOT NULL,
  `baseprice` DOUBLE NULL DEFAULT 0,
  `buyprice` DOUBLE NULL DEFAULT 0,
  `ccode` INT NULL DEFAULT 0,
  `code` INT NULL DEFAULT 0,
  `cust_buy_code_d` INT NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `dealdate` DATE NULL DEFAULT NULL,
  `hidden` TINYINT(1) NULL DEFAULT 0,
  `midx` INT NULL DEFAULT 0,
  `pointrate` DOUBLE NULL DEFAULT 0,
  `price` DOUBLE NULL DEFAULT 0,
  `qty` DOUBLE NULL DEFAULT 0,
  `saleprice` DOUBLE NULL DEFAULT 0,
  `scode` INT NULL DEFAULT 0,
  `seq` INT NULL DEFAULT 0,
  `set_yn` TINYINT NULL DEFAULT 0,
  `tot_amt` DOUBLE NULL DEFAULT 0,
  PRIMARY KEY (`pcode`, `ocode`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `product_h_sync` (
  `pcode` INT NULL DEFAULT 0,
  `pname` VARCHAR(100) NULL DEFAULT ''
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `product_loadplace` (
  `loadplace` VARCHAR(100) NULL DEFAULT '',
  `max_optimum_qty` DOUBLE NULL DEFAULT 0,
  `min_optimum_qty` DOUBLE NULL DEFAULT 0,
  `ocode` INT NULL DEFAULT 0,
  `pcode` INT NULL DEFAULT 0,
  `scode` INT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `product_log` (
  `logno` INT NOT NULL AUTO_INCREMENT,
  `after_data` TEXT NULL DEFAULT '',
  `app_code` INT NULL DEFAULT 0,
  `app_ver` VARCHAR(100) NULL DEFAULT '',
  `before_data` TEXT NULL DEFAULT '',
  `ccode` INT NULL DEFAULT 0,
  `code` INT NULL DEFAULT 0,
  `columns` VARCHAR(100) NULL DEFAULT '',
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `ocode` INT NULL DEFAULT 0,
  `part` TINYINT NULL DEFAULT 0,
  `pc_ip` VARCHAR(100) NULL DEFAULT '',
  `pc_mac` VARCHAR(100) NULL DEFAULT '',
  `pc_name` VARCHAR(100) NULL DEFAULT '',
  `pcode` INT NULL DEFAULT 0,
  `pcode1` VARCHAR(100) NULL DEFAULT '',
  `pcode2` VARCHAR(100) NULL DEFAULT '',
  `pname` VARCHAR(100) NULL DEFAULT '',
  `remarks` TEXT NULL DEFAULT '',
  `scode` INT NULL DEFAULT 0,
  `table_name` VARCHAR(100) NULL DEFAULT '',
  `windowname` VARCHAR(100) NULL DEFAULT '',
  PRIMARY KEY (`logno`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `product_m` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `boru_code` VARCHAR(100) NULL DEFAULT '',
  `box_code` VARCHAR(100) NULL DEFAULT '',
  `code1` VARCHAR(100) NULL DEFAULT '',
  `code2` VARCHAR(100) NULL DEFAULT '',
  `color_code` INT NULL DEFAULT 0,
  `color_name` VARCHAR(100) NULL DEFAULT '',
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `hidden` TINYINT(1) NULL DEFAULT 0,
  `hmh_pack_price` DOUBLE NULL DEFAULT 0,
  `maker_code` INT NULL DEFAULT 0,
  `molit_work_id_code` INT NULL DEFAULT 0,
  `name` VARCHAR(100) NULL DEFAULT '',
  `norm` VARCHAR(100) NULL DEFAULT '',
  `packqty` INT NULL DEFAULT 0,
  `pce_bcode1` VARCHAR(100) NULL DEFAULT '',
  `pic1` LONGBLOB NULL DEFAULT NULL,
  `pic2` LONGBLOB NULL DEFAULT NULL,
  `pic3` LONGBLOB NULL DEFAULT NULL,
  `pic4` LONGBLOB NULL DEFAULT NULL,
  `pic5` LONGBLOB NULL DEFAULT NULL,
  `pic6` LONGBLOB NULL DEFAULT NULL,
  `prod_cate_code` INT NULL DEFAULT 0,
  `prod_cate_code2` INT NULL DEFAULT 0,
  `prod_cate_code3` INT NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `set_yn` TINYINT NULL DEFAULT 0,
  `stock_mng_yn` TINYINT(1) NULL DEFAULT 0,
  `tax_yn` TINYINT NULL DEFAULT 0,
  `unit` VARCHAR(100) NULL DEFAULT '',
  `user_define1` VARCHAR(100) NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `product_maker` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `color_code` INT NULL DEFAULT 0,
  `comp_name` VARCHAR(100) NULL DEFAULT '',
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `name` VARCHAR(100) NULL DEFAULT '',
  `real_name` VARCHAR(100) NULL DEFAULT '',
  `remarks` TEXT NULL DEFAULT '',
  `stock_mng_yn` TINYINT(1) NULL DEFAULT 0,
  `tax_yn` TINYINT NULL DEFAULT 0,
  `unit` VARCHAR(100) NULL DEFAULT '',
  `value` VARCHAR(100) NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `product_set` (
  `child_pcode` VARCHAR(100) NULL DEFAULT '',
  `child_qty` DOUBLE NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `parent_pcode` VARCHAR(100) NULL DEFAULT '',
  `pname` VARCHAR(100) NULL DEFAULT '',
  `qty` DOUBLE NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `product_unit` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `name` VARCHAR(100) NULL DEFAULT '',
  `remarks` TEXT NULL DEFAULT '',
  `unitdisplay` INT NULL DEFAULT 0,
  `unitvalue` DOUBLE NULL DEFAULT 0,
  `use_stop_yn` TINYINT NULL DEFAULT 0,
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `receive` (
  `nidx` INT NOT NULL AUTO_INCREMENT,
  `accountbook_code` INT NULL DEFAULT 0,
  `amount` DOUBLE NULL DEFAULT 0,
  `approvaltype` INT NULL DEFAULT 0,
  `arrear` DOUBLE NULL DEFAULT 0,
  `b_logcode` INT NULL DEFAULT 0,
  `bankbook_code` INT NULL DEFAULT 0,
  `begin_arrear` DOUBLE NULL DEFAULT 0,
  `begin_pt` DOUBLE NULL DEFAULT 0,
  `begin_recvbl` DOUBLE NULL DEFAULT 0,
  `bf_recvbl_back` DOUBLE NULL DEFAULT -1,
  `bizmoa_code` INT NULL DEFAULT NULL,
  `cancel_flag` TINYINT(1) NULL DEFAULT 0,
  `car_code` INT NULL DEFAULT 0,
  `card_code` INT NULL DEFAULT 0,
  `ccode` INT NULL DEFAULT 0,
  `changemoney` DOUBLE NULL DEFAULT 0,
  `charge_code` INT NULL DEFAULT 0,
  `code` INT NULL DEFAULT 0,
  `code1` VARCHAR(100) NULL DEFAULT '',
  `comp_name` VARCHAR(100) NULL DEFAULT '',
  `complexnum` VARCHAR(100) NULL DEFAULT '',
  `cur_arrear` DOUBLE NULL DEFAULT 0,
  `cur_pt` DOUBLE NULL DEFAULT 0,
  `cur_recvbl` DOUBLE NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `dc` DOUBLE NULL DEFAULT 0,
  `dealdate` DATE NULL DEFAULT NULL,
  `dealidx` INT NULL DEFAULT 0,
  `dealidx2` INT NULL DEFAULT 0,
  `dealnum_recv` VARCHAR(100) NULL DEFAULT '',
  `dealtype` INT NULL DEFAULT 0,
  `depositor_name` VARCHAR(100) NULL DEFAULT '',
  `expiredate` DATE NULL DEFAULT NULL,
  `fcomment` TEXT NULL DEFAULT '',
  `fee` DOUBLE NULL DEFAULT 0,
  `fname` VARCHAR(100) NULL DEFAULT '',
  `gcode` INT NULL DEFAULT 0,
  `input_type` INT NULL DEFAULT 0,
  `midx` INT NULL DEFAULT 0,
  `ocode` INT NULL DEFAULT 0,
  `ocode_i` INT NULL DEFAULT 0,
  `ocode_o` INT NULL DEFAULT 0,
  `pname` VARCHAR(100) NULL DEFAULT '',
  `pnorm` VARCHAR(100) NULL DEFAULT '',
  `point` DOUBLE NULL DEFAULT 0,
  `pos_close_key` INT NULL DEFAULT 0,
  `pt` DOUBLE NULL DEFAULT 0,
  `recvbl` DOUBLE NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `savepoint` DOUBLE NULL DEFAULT 0,
  `seq` INT NULL DEFAULT 0,
  `subcode` INT NULL DEFAULT 0,
  `submemo` TEXT NULL DEFAULT '',
  `subseq` INT NULL DEFAULT 0,
  `sum_recv` DOUBLE NULL DEFAULT 0,
  `sum_recv_bankbook` DOUBLE NULL DEFAULT 0,
  `sum_recv_card` DOUBLE NULL DEFAULT 0,
  `sum_recv_cash` DOUBLE NULL DEFAULT 0,
  `sum_recvdc` DOUBLE NULL DEFAULT 0,
  `sum_recvtot` DOUBLE NULL DEFAULT 0,
  `sumval` DOUBLE NULL DEFAULT 0,
  `tot_amt` DOUBLE NULL DEFAULT 0,
  `total` DOUBLE NULL DEFAULT 0,
  `usepoint` DOUBLE NULL DEFAULT 0,
  `userstype` VARCHAR(50) NULL DEFAULT '',
  `v_type` BIGINT NULL DEFAULT 0,
  `yyyymm` INT NULL DEFAULT 0,
  PRIMARY KEY (`nidx`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `receive_log` (
  `logno` INT NOT NULL AUTO_INCREMENT,
  `part` TINYINT NOT NULL,
  `amount` DOUBLE NULL DEFAULT 0,
  `app_code` INT NULL DEFAULT 0,
  `app_ver` VARCHAR(100) NULL DEFAULT '',
  `bankbook_code` INT NULL DEFAULT 0,
  `car_code` INT NULL DEFAULT 0,
  `card_code` INT NULL DEFAULT 0,
  `ccode` INT NULL DEFAULT 0,
  `charge_code` INT NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `dc` DOUBLE NULL DEFAULT 0,
  `dealdate` DATE NULL DEFAULT NULL,
  `dealidx` INT NULL DEFAULT 0,
  `dealtype` INT NULL DEFAULT 0,
  `expiredate` DATE NULL DEFAULT NULL,
  `fee` DOUBLE NULL DEFAULT 0,
  `input_type` INT NULL DEFAULT 0,
  `nidx` INT NULL DEFAULT 0,
  `ocode` INT NULL DEFAULT 0,
  `pc_ip` VARCHAR(100) NULL DEFAULT '',
  `pc_mac` VARCHAR(100) NULL DEFAULT '',
  `pc_name` VARCHAR(100) NULL DEFAULT '',
  `remarks` TEXT NULL DEFAULT '',
  `savepoint` DOUBLE NULL DEFAULT 0,
  `slip_data_created` DATETIME NULL DEFAULT NULL,
  `slip_data_creator` INT NULL DEFAULT 0,
  `subcode` INT NULL DEFAULT 0,
  `submemo` TEXT NULL DEFAULT '',
  `total` DOUBLE NULL DEFAULT 0,
  `usepoint` DOUBLE NULL DEFAULT 0,
  PRIMARY KEY (`logno`, `part`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `reserve_d` (
  `midx` INT NOT NULL,
  `seq` INT NOT NULL,
  `cancel_date` DATE NULL DEFAULT NULL,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `dest_midx` INT NULL DEFAULT 0,
  `dest_seq` INT NULL DEFAULT 0,
  `fcode` INT NULL DEFAULT 0,
  `fix_name` VARCHAR(100) NULL DEFAULT '',
  `gong_amt` DOUBLE NULL DEFAULT 0,
  `input_type` INT NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  PRIMARY KEY (`midx`, `seq`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `reserve_m` (
  `midx` INT NOT NULL AUTO_INCREMENT,
  `car_code` INT NULL DEFAULT 0,
  `ccode` INT NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `input_type` INT NULL DEFAULT 0,
  `ocode` INT NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `reserve_date` DATE NULL DEFAULT NULL,
  `reserve_end_time` VARCHAR(100) NULL DEFAULT '',
  `reserve_hpno` VARCHAR(100) NULL DEFAULT '',
  `reserve_name` VARCHAR(100) NULL DEFAULT '',
  `reserve_number` VARCHAR(100) NULL DEFAULT '',
  `reserve_state` TINYINT NULL DEFAULT 0,
  `reserve_time` VARCHAR(100) NULL DEFAULT '',
  `route` INT NULL DEFAULT 0,
  PRIMARY KEY (`midx`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `sale_d` (
  `midx` INT NOT NULL,
  `seq` INT NOT NULL,
  `acdntat` TINYINT(1) NULL DEFAULT 0,
  `amount` DOUBLE NULL DEFAULT 0,
  `biztype` INT NULL DEFAULT 0,
  `buyprice` DOUBLE NULL DEFAULT 0,
  `car_code` INT NULL DEFAULT 0,
  `ccode` INT NULL DEFAULT 0,
  `charge_code` INT NULL DEFAULT 0,
  `cnt` INT NULL DEFAULT 0,
  `code` INT NULL DEFAULT 0,
  `code1` VARCHAR(100) NULL DEFAULT '',
  `comp_name` VARCHAR(100) NULL DEFAULT '',
  `completedate` DATE NULL DEFAULT NULL,
  `cost_amt` DOUBLE NULL DEFAULT 0,
  `cur_pt` DOUBLE NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `dc` DOUBLE NULL DEFAULT 0,
  `dealdate` DATE NULL DEFAULT NULL,
  `dealidx` INT NULL DEFAULT 0,
  `fcode` INT NULL DEFAULT 0,
  `fcomment` TEXT NULL DEFAULT '',
  `fname` VARCHAR(100) NULL DEFAULT '',
  `gcode` INT NULL DEFAULT 0,
  `hidden` TINYINT(1) NULL DEFAULT 0,
  `input_type` INT NULL DEFAULT 0,
  `m_remarks` TEXT NULL DEFAULT '',
  `molit_imprmn_no` VARCHAR(100) NULL DEFAULT NULL,
  `molit_recept_upd_sn` VARCHAR(100) NULL DEFAULT NULL,
  `molit_resultcode` VARCHAR(100) NULL DEFAULT NULL,
  `molit_resultdetail` VARCHAR(100) NULL DEFAULT NULL,
  `molit_upd_code` VARCHAR(100) NULL DEFAULT NULL,
  `molit_upd_reason` VARCHAR(100) NULL DEFAULT NULL,
  `ocode` INT NULL DEFAULT 0,
  `origin_midx` INT NULL DEFAULT 0,
  `origin_seq` INT NULL DEFAULT 0,
  `pcode` INT NULL DEFAULT 0,
  `pname` VARCHAR(100) NULL DEFAULT '',
  `pnorm` VARCHAR(100) NULL DEFAULT '',
  `price` DOUBLE NULL DEFAULT 0,
  `pstate` INT NULL DEFAULT 0,
  `punit` VARCHAR(100) NULL DEFAULT '',
  `qty` DOUBLE NULL DEFAULT 0,
  `receipt_yn` TINYINT(1) NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `saleprice` DOUBLE NULL DEFAULT 0,
  `savepoint` DOUBLE NULL DEFAULT 0,
  `scode` INT NULL DEFAULT 0,
  `seq_line` INT NULL DEFAULT 0,
  `shop_type` INT NULL DEFAULT 0,
  `slip_type` INT NULL DEFAULT 0,
  `subseq` INT NULL DEFAULT 0,
  `sup_amt` DOUBLE NULL DEFAULT 0,
  `tax_type` INT NULL DEFAULT 0,
  `taxno` INT NULL DEFAULT NULL,
  `tot_amt` DOUBLE NULL DEFAULT 0,
  `unit_det` VARCHAR(100) NULL DEFAULT '',
  `usepoint` DOUBLE NULL DEFAULT 0,
  `v_type` BIGINT NULL DEFAULT 0,
  `vat` DOUBLE NULL DEFAULT 0,
  PRIMARY KEY (`midx`, `seq`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `sale_d_prod` (
  `midx` INT NOT NULL,
  `seq` INT NOT NULL,
  `subseq` INT NOT NULL,
  `amount` DOUBLE NULL DEFAULT 0,
  `car_code` INT NULL DEFAULT 0,
  `ccode` INT NULL DEFAULT 0,
  `completedate` DATE NULL DEFAULT NULL,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `dc` DOUBLE NULL DEFAULT 0,
  `dealdate` DATE NULL DEFAULT NULL,
  `dealidx` INT NULL DEFAULT 0,
  `fcomment` TEXT NULL DEFAULT '',
  `fname` VARCHAR(100) NULL DEFAULT '',
  `ftotal` DOUBLE NULL DEFAULT 0,
  `pcode` INT NULL DEFAULT 0,
  `pname` VARCHAR(100) NULL DEFAULT '',
  `pnorm` VARCHAR(100) NULL DEFAULT '',
  `price` DOUBLE NULL DEFAULT 0,
  `prod_dc` DOUBLE NULL DEFAULT 0,
  `prod_price` DOUBLE NULL DEFAULT 0,
  `prod_qty` DOUBLE NULL DEFAULT 0,
  `prod_sup_amt` DOUBLE NULL DEFAULT 0,
  `prod_tot_amt` DOUBLE NULL DEFAULT 0,
  `prod_vat` DOUBLE NULL DEFAULT 0,
  `pstate` INT NULL DEFAULT 0,
  `punit` VARCHAR(100) NULL DEFAULT '',
  `qty` DOUBLE NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `scode` INT NULL DEFAULT 0,
  `sumval` DOUBLE NULL DEFAULT 0,
  `sup_amt` DOUBLE NULL DEFAULT 0,
  `tax_type` INT NULL DEFAULT 0,
  `taxno` INT NULL DEFAULT NULL,
  `tot_amt` DOUBLE NULL DEFAULT 0,
  `total` DOUBLE NULL DEFAULT 0,
  `v_type` BIGINT NULL DEFAULT 0,
  `vat` DOUBLE NULL DEFAULT 0,
  PRIMARY KEY (`midx`, `seq`, `subseq`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `sale_d_set` (
  `midx` INT NOT NULL,
  `seq` INT NOT NULL,
  `pcode` INT NOT NULL,
  `cost_amt` DOUBLE NULL DEFAULT 0,
  `qty` DOUBLE NULL DEFAULT 0,
  PRIMARY KEY (`midx`, `seq`, `pcode`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `sale_log` (
  `logno` INT NOT NULL AUTO_INCREMENT,
  `part` TINYINT NOT NULL,
  `app_code` INT NULL DEFAULT 0,
  `app_ver` VARCHAR(100) NULL DEFAULT '',
  `autodelyn` TINYINT NULL DEFAULT 0,
  `car_code` INT NULL DEFAULT 0,
  `ccode` INT NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `dc` DOUBLE NULL DEFAULT 0,
  `dealdate` DATE NULL DEFAULT NULL,
  `fcode` INT NULL DEFAULT 0,
  `input_type` INT NULL DEFAULT 0,
  `midx` INT NULL DEFAULT 0,
  `ocode` INT NULL DEFAULT 0,
  `pc_ip` VARCHAR(100) NULL DEFAULT '',
  `pc_mac` VARCHAR(100) NULL DEFAULT '',
  `pc_name` VARCHAR(100) NULL DEFAULT '',
  `pcode` INT NULL DEFAULT 0,
  `pnorm` VARCHAR(100) NULL DEFAULT '',
  `price` DOUBLE NULL DEFAULT 0,
  `qty` DOUBLE NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `scode` INT NULL DEFAULT 0,
  `seq` INT NULL DEFAULT 0,
  `slip_data_created` DATETIME NULL DEFAULT NULL,
  `slip_data_creator` INT NULL DEFAULT 0,
  `sup_amt` DOUBLE NULL DEFAULT 0,
  `tot_amt` DOUBLE NULL DEFAULT 0,
  `vat` DOUBLE NULL DEFAULT 0,
  PRIMARY KEY (`logno`, `part`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `sale_m` (
  `midx` INT NOT NULL AUTO_INCREMENT,
  `acnt_stat` INT NULL DEFAULT 0,
  `add_repair_yn` TINYINT(1) NULL DEFAULT 0,
  `amount` DOUBLE NULL DEFAULT 0,
  `arrear` DOUBLE NULL DEFAULT 0,
  `begin_arrear` DOUBLE NULL DEFAULT 0,
  `begin_pt` DOUBLE NULL DEFAULT 0,
  `begin_recvbl` DOUBLE NULL DEFAULT 0,
  `bizmoa_code` INT NULL DEFAULT NULL,
  `buyprice` DOUBLE NULL DEFAULT 0,
  `car_code` INT NULL DEFAULT 0,
  `car_number` VARCHAR(100) NULL DEFAULT '',
  `ccode` INT NULL DEFAULT 0,
  `charge_code` INT NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `dc` DOUBLE NULL DEFAULT 0,
  `dealdate` DATE NULL DEFAULT NULL,
  `dealidx` INT NULL DEFAULT 0,
  `dealnum` VARCHAR(50) NULL DEFAULT '',
  `dealseq` INT NULL DEFAULT 0,
  `dealtype` INT NULL DEFAULT 0,
  `deladate` DATE NULL DEFAULT NULL,
  `dlivydate` DATE NULL DEFAULT NULL,
  `gcode` INT NULL DEFAULT 0,
  `input_type` INT NULL DEFAULT 0,
  `issue_dttime` DATETIME NULL DEFAULT NULL,
  `km` DOUBLE NULL DEFAULT 0,
  `ocode` INT NULL DEFAULT 0,
  `ocode_i` INT NULL DEFAULT 0,
  `ocode_o` INT NULL DEFAULT 0,
  `pcode` INT NULL DEFAULT 0,
  `point` DOUBLE NULL DEFAULT 0,
  `pos_close_key` INT NULL DEFAULT 0,
  `pt` DOUBLE NULL DEFAULT 0,
  `receipt_date` DATE NULL DEFAULT NULL,
  `receipt_yn` TINYINT(1) NULL DEFAULT 0,
  `recvbl` DOUBLE NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `savepoint` DOUBLE NULL DEFAULT 0,
  `seq` INT NULL DEFAULT 0,
  `sumval` DOUBLE NULL DEFAULT 0,
  `tot_amt` DOUBLE NULL DEFAULT 0,
  `total` DOUBLE NULL DEFAULT 0,
  `usepoint` DOUBLE NULL DEFAULT 0,
  `yyyymm` INT NULL DEFAULT 0,
  PRIMARY KEY (`midx`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `sale_ord_d` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `name` VARCHAR(100) NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `sale_ord_m` (
  `midx` INT NOT NULL AUTO_INCREMENT,
  `begin_pt` DOUBLE NULL DEFAULT 0,
  `ccode` INT NULL DEFAULT 0,
  `charge_code` INT NULL DEFAULT 0,
  `code` INT NULL DEFAULT 0,
  `code1` VARCHAR(100) NULL DEFAULT '',
  `comp_name` VARCHAR(100) NULL DEFAULT '',
  `consignee_addr_d` VARCHAR(100) NULL DEFAULT '',
  `consignee_addr_m` VARCHAR(100) NULL DEFAULT '',
  `consignee_hpno` VARCHAR(100) NULL DEFAULT '',
  `consignee_name` VARCHAR(100) NULL DEFAULT '',
  `consignee_telno` VARCHAR(100) NULL DEFAULT '',
  `consignee_zipcode` VARCHAR(100) NULL DEFAULT '',
  `cur_pt` DOUBLE NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `deliverydate` DATE NULL DEFAULT NULL,
  `freight_term` INT NULL DEFAULT 0,
  `gcode` INT NULL DEFAULT 0,
  `input_type` INT NULL DEFAULT 0,
  `ocode` INT NULL DEFAULT 0,
  `orddate` DATE NULL DEFAULT NULL,
  `ordstate` INT NULL DEFAULT 0,
  `point` DOUBLE NULL DEFAULT 0,
  `pt` DOUBLE NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `route` INT NULL DEFAULT 0,
  `savepoint` DOUBLE NULL DEFAULT 0,
  `tracking_number` VARCHAR(100) NULL DEFAULT '',
  `transport_msg` VARCHAR(100) NULL DEFAULT '',
  `usepoint` DOUBLE NULL DEFAULT 0,
  `yyyymm` INT NULL DEFAULT 0,
  PRIMARY KEY (`midx`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `sale_ord_s` (
  `midx` INT NOT NULL AUTO_INCREMENT,
  `ord_cancel` VARCHAR(100) NULL DEFAULT '',
  `use_point` TINYINT(1) NULL DEFAULT 0,
  PRIMARY KEY (`midx`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `sale_ord_sd` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `cnt` INT NULL DEFAULT 0,
  `code1` VARCHAR(100) NULL DEFAULT '',
  `comp_name` VARCHAR(100) NULL DEFAULT '',
  `cur_pt` DOUBLE NULL DEFAULT 0,
  `midx` INT NULL DEFAULT 0,
  `savepoint` DOUBLE NULL DEFAULT 0,
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `sale_tax_d` (
  `midx` INT NOT NULL,
  `seq` INT NOT NULL,
  `blank` INT NULL DEFAULT 0,
  `card_yn` TINYINT NULL DEFAULT 0,
  `ccode_o` INT NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `dealdate` DATE NULL DEFAULT NULL,
  `issue_dttime` DATETIME NULL DEFAULT NULL,
  `ocode` INT NULL DEFAULT 0,
  `pcode` INT NULL DEFAULT 0,
  `pname` VARCHAR(100) NULL DEFAULT '',
  `pname_trans` VARCHAR(100) NULL DEFAULT '',
  `pnorm` VARCHAR(100) NULL DEFAULT '',
  `price` DOUBLE NULL DEFAULT 0,
  `qty` DOUBLE NULL DEFAULT 0,
  `recved_yn` TINYINT NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `sup_amt` DOUBLE NULL DEFAULT 0,
  `tax_type` INT NULL DEFAULT 0,
  `unit` VARCHAR(100) NULL DEFAULT '',
  `vat` DOUBLE NULL DEFAULT 0,
  `writedate` DATE NULL DEFAULT NULL,
  PRIMARY KEY (`midx`, `seq`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `sale_tax_m` (
  `midx` INT NOT NULL AUTO_INCREMENT,
  `accountbook_code` INT NULL DEFAULT 0,
  `blank` INT NULL DEFAULT 0,
  `bookno1` INT NULL DEFAULT 0,
  `bookno2` INT NULL DEFAULT 0,
  `car_code` INT NULL DEFAULT 0,
  `card_yn` TINYINT NULL DEFAULT 0,
  `ccode` INT NULL DEFAULT 0,
  `ccode_o` INT NULL DEFAULT 0,
  `cng_reason` TEXT NULL DEFAULT '',
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `dealdate` DATE NULL DEFAULT NULL,
  `dealnum` VARCHAR(50) NULL DEFAULT '',
  `dealseq` INT NULL DEFAULT 0,
  `etax_appv_no` VARCHAR(100) NULL DEFAULT '',
  `etax_inner` VARCHAR(100) NULL DEFAULT '',
  `etax_srvc_no` VARCHAR(100) NULL DEFAULT '',
  `immd_vattype` INT NULL DEFAULT 0,
  `immd_yn` TINYINT NULL DEFAULT 0,
  `issue_dttime` DATETIME NULL DEFAULT NULL,
  `issue_state` INT NULL DEFAULT 0,
  `ocode` INT NULL DEFAULT 0,
  `pname` VARCHAR(100) NULL DEFAULT '',
  `pnorm` VARCHAR(100) NULL DEFAULT '',
  `price` DOUBLE NULL DEFAULT 0,
  `qty` DOUBLE NULL DEFAULT 0,
  `receipt_date` DATE NULL DEFAULT NULL,
  `receipt_yn` TINYINT(1) NULL DEFAULT 0,
  `recved_yn` TINYINT NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `sup_amt` DOUBLE NULL DEFAULT 0,
  `tax_type` INT NULL DEFAULT 0,
  `taxno` INT NULL DEFAULT 0,
  `taxsn` INT NULL DEFAULT 0,
  `unit` VARCHAR(100) NULL DEFAULT '',
  `vat` DOUBLE NULL DEFAULT 0,
  `writedate` DATE NULL DEFAULT NULL,
  PRIMARY KEY (`midx`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `schedules` (
  `nidx` INT NOT NULL AUTO_INCREMENT,
  `charge_code` INT NULL DEFAULT 0,
  `cycle` INT NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `hidden` TINYINT(1) NULL DEFAULT 0,
  `note` TEXT NULL DEFAULT '',
  `ocode` INT NULL DEFAULT 0,
  `period` INT NULL DEFAULT 0,
  `start_date` DATE NULL DEFAULT NULL,
  `start_time` VARCHAR(100) NULL DEFAULT '',
  `subject` VARCHAR(100) NULL DEFAULT '',
  `type` VARCHAR(50) NULL DEFAULT '',
  PRIMARY KEY (`nidx`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `security_mac` (
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `isapproval` TINYINT(1) NULL DEFAULT 0,
  `mac` VARCHAR(100) NULL DEFAULT '',
  `pcname` VARCHAR(100) NULL DEFAULT ''
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `security_time` (
  `isuse` TINYINT(1) NULL DEFAULT 0,
  `user_code` INT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `securitymac_x_employees` (
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `isapproval` TINYINT(1) NULL DEFAULT 0,
  `lastdate` DATETIME NULL DEFAULT NULL,
  `mac` VARCHAR(100) NULL DEFAULT '',
  `user_code` INT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `sign_img` (
  `nidx` INT NOT NULL AUTO_INCREMENT,
  `sign` LONGBLOB NULL DEFAULT NULL,
  PRIMARY KEY (`nidx`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `special_dc` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `name` VARCHAR(100) NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `special_price` (
  `biztype` INT NULL DEFAULT 0,
  `ccode` INT NULL DEFAULT 0,
  `end_date` DATE NULL DEFAULT NULL,
  `pcode` INT NULL DEFAULT 0,
  `price` DOUBLE NULL DEFAULT 0,
  `start_date` DATE NULL DEFAULT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `stock_begin` (
  `nidx` INT NOT NULL AUTO_INCREMENT,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `dealdate` DATE NULL DEFAULT NULL,
  `dp` INT NULL DEFAULT 0,
  `midx` INT NULL DEFAULT 0,
  `ocode` INT NULL DEFAULT 0,
  `ocode_i` INT NULL DEFAULT 0,
  `pcode` INT NULL DEFAULT 0,
  `price` DOUBLE NULL DEFAULT 0,
  `qty` DOUBLE NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `scode` INT NULL DEFAULT 0,
  `scode_i` INT NULL DEFAULT 0,
  `yyyymm` INT NULL DEFAULT 0,
  PRIMARY KEY (`nidx`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `stock_check` (
  `nidx` INT NOT NULL AUTO_INCREMENT,
  `act_qty` DOUBLE NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `dealdate` DATE NULL DEFAULT NULL,
  `ocode` INT NULL DEFAULT 0,
  `pcode` INT NULL DEFAULT 0,
  `qty` DOUBLE NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `scode` INT NULL DEFAULT 0,
  PRIMARY KEY (`nidx`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `stock_current` (
  `pcode` INT NOT NULL,
  `ocode` INT NOT NULL,
  `scode` INT NOT NULL,
  `code` INT NULL DEFAULT 0,
  `code1` VARCHAR(100) NULL DEFAULT '',
  `code2` VARCHAR(100) NULL DEFAULT '',
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `dealdate` DATE NULL DEFAULT NULL,
  `dp` INT NULL DEFAULT 0,
  `hidden` TINYINT(1) NULL DEFAULT 0,
  `name` VARCHAR(100) NULL DEFAULT '',
  `norm` VARCHAR(100) NULL DEFAULT '',
  `pcode_a` INT NULL DEFAULT 0,
  `qty` DOUBLE NULL DEFAULT 0,
  PRIMARY KEY (`pcode`, `ocode`, `scode`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `stock_edit` (
  `nidx` INT NOT NULL AUTO_INCREMENT,
  `act_qty` DOUBLE NULL DEFAULT 0,
  `ccode` INT NULL DEFAULT 0,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `dealdate` DATE NULL DEFAULT NULL,
  `dp` INT NULL DEFAULT 0,
  `midx` INT NULL DEFAULT 0,
  `ocode` INT NULL DEFAULT 0,
  `ocode_i` INT NULL DEFAULT 0,
  `ocode_o` INT NULL DEFAULT 0,
  `pcode` INT NULL DEFAULT 0,
  `price` DOUBLE NULL DEFAULT 0,
  `qty` DOUBLE NULL DEFAULT 0,
  `remarks` TEXT NULL DEFAULT '',
  `remarks2` TEXT NULL DEFAULT '',
  `scode` INT NULL DEFAULT 0,
  `scode_i` INT NULL DEFAULT 0,
  `scode_o` INT NULL DEFAULT 0,
  `yyyymm` INT NULL DEFAULT 0,
  PRIMARY KEY (`nidx`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `stock_move` (
  `nidx` INT NOT NULL AUTO_INCREMENT,
  `ccode` INT NULL DEFAULT 0,
  `dealdate` DATE NULL DEFAULT NULL,
  `midx` INT NULL DEFAULT 0,
  `ocode` INT NULL DEFAULT 0,
  `ocode_i` INT NULL DEFAULT 0,
  `ocode_o` INT NULL DEFAULT 0,
  `part` TINYINT NULL DEFAULT 0,
  `pcode` INT NULL DEFAULT 0,
  `price` DOUBLE NULL DEFAULT 0,
  `qty` DOUBLE NULL DEFAULT 0,
  `scode` INT NULL DEFAULT 0,
  `scode_i` INT NULL DEFAULT 0,
  `scode_o` INT NULL DEFAULT 0,
  `seq` INT NULL DEFAULT 0,
  `yyyymm` INT NULL DEFAULT 0,
  PRIMARY KEY (`nidx`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `storehouses` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `addr_d` VARCHAR(100) NULL DEFAULT '',
  `addr_m` VARCHAR(100) NULL DEFAULT '',
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `faxno` VARCHAR(100) NULL DEFAULT '',
  `hidden` TINYINT(1) NULL DEFAULT 0,
  `hpno` VARCHAR(100) NULL DEFAULT '',
  `name` VARCHAR(100) NULL DEFAULT '',
  `remarks` TEXT NULL DEFAULT '',
  `store_cate_code` INT NULL DEFAULT 0,
  `telno` VARCHAR(100) NULL DEFAULT '',
  `zipcode` VARCHAR(100) NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `storehouses_category` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `name` VARCHAR(100) NULL DEFAULT '',
  `remarks` TEXT NULL DEFAULT '',
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `user_config` (
  `user_code` INT NOT NULL,
  `menu_name` VARCHAR(100) NOT NULL,
  `config_key` VARCHAR(100) NOT NULL,
  `config_val` TEXT NULL DEFAULT '',
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  PRIMARY KEY (`user_code`, `menu_name`, `config_key`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `user_grid_config` (
  `user_code` INT NOT NULL,
  `menu_name` VARCHAR(100) NOT NULL,
  `grid_name` VARCHAR(100) NOT NULL,
  `data_created` DATETIME NULL DEFAULT NULL,
  `data_creator` INT NULL DEFAULT 0,
  `data_updated` DATETIME NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  `data_updater` INT NULL DEFAULT 0,
  `layout_xml` TEXT NULL DEFAULT '',
  PRIMARY KEY (`user_code`, `menu_name`, `grid_name`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `userlog` (
  `ecode` INT NULL DEFAULT 0,
  `logdate` DATETIME NULL DEFAULT NULL,
  `remarks` TEXT NULL DEFAULT ''
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `workshift` (
  `code` INT NOT NULL AUTO_INCREMENT,
  `ocode` INT NULL DEFAULT 0,
  `regucode` INT NULL DEFAULT 0,
  PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
