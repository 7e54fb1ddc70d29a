-- A current database: db_version at AppDbPatch.LAST_DB_VER_NO (4, "26.04.29").
-- The 'auth' version row is left out: AuthorityPatch creates it on first start and grants group 2 its rights;
-- the authority categories and items are seeded at the end of this file.
INSERT INTO db_version (code, ver) VALUES ('main', 4);
INSERT INTO db_version_history (code, ver, ver_name, worker_pc_name, data_created) VALUES ('main', 4, '26.04.29', '', NOW());
-- The rows the code takes as given: authority groups 1 (administrator) and 2 (office administrator, see
-- Authority.IsAdmin / IsOfficeAdmin; AuthorityPatch names them), and office 1 with storehouse 1 (the default
-- ocode and scode). The office list joins its category and its reservation setting: fix_setting 1 '기본 지정'
-- is the one a new office takes (OfficesSaveWindow) and that can't be deleted (FixSettingTable), with the
-- defaults of a new setting (FixSettingSaveWindow).
INSERT INTO authority_user_group (code, name, data_created) VALUES (1, '관리자', NOW()), (2, '직원', NOW());
INSERT INTO office_category (code, name, data_created) VALUES (1, '기본', NOW());
INSERT INTO fix_setting (code, name, start_time, end_time, `interval`, day0, day1, day2, day3, day4, day5, day6, data_created)
  VALUES (1, '기본 지정', '09:00', '18:00', 30, 0, 1, 1, 1, 1, 1, 1, NOW());
INSERT INTO offices (code, name, comp_name, office_cate_code, fix_code, data_created) VALUES (1, '본사', '본사', 1, 1, NOW());
INSERT INTO storehouses (code, name, data_created) VALUES (1, '기본창고', NOW());
INSERT INTO office_x_storehouse (ocode, scode) VALUES (1, 1);
-- First login (LoginWindow): ADMIN with an empty password, stored as EmployeesTable stores one
-- (Crypto.GetSHA256Hash of the text, lower-case hex) and as LoginWindow.IsLoginOk compares it. Code 1 is the
-- super user (EmployeesManageUC, ReserveSaveUC) that can't be deleted or imported over.
INSERT INTO employees (code, name, login_id, login_passwd, ocode, scode, deptcode, auth_group_code, data_created)
  VALUES (1, '관리자', 'ADMIN', 'e3b0c44298fc1c149afbf4c8996fb92427ae41e4649b934ca495991b7852b855', 1, 1, 0, 1, NOW());
-- Code 0 rows, '(미지정)' as the add-ons name theirs: the employee of a customer saved with no 담당 (charge_code
-- "0", CustomersSaveWindow; lists take code > 0), the department every office lists (DepartTable "OR s.code = 0"),
-- the maker on top of the maker list (ProductMakerTable), the first (default) customer categories and part groups 1/2
-- (product_category2/3: ProductSaveWindow's combos, the part list joins them; ProductCategoryGroupTable keeps 0). The lists
-- join them, and user rows get codes from 1 (TableBase.GetNewCode).
SET SESSION sql_mode = CONCAT(@@sql_mode, ',NO_AUTO_VALUE_ON_ZERO');
INSERT INTO employees (code, name, ocode, scode, data_created) VALUES (0, '(미지정)', 1, 1, NOW());
INSERT INTO depart (code, name, data_created) VALUES (0, '(미지정)', NOW());
INSERT INTO product_maker (code, name, data_created) VALUES (0, '(미지정)', NOW());
INSERT INTO customer_category (code, name, data_created) VALUES (0, '(미지정)', NOW());
INSERT INTO customer_category2 (code, name) VALUES (0, '(미지정)');
INSERT INTO customer_category3 (code, name) VALUES (0, '(미지정)');
INSERT INTO product_category2 (code, name, data_created) VALUES (0, '(미지정)', NOW());
INSERT INTO product_category3 (code, name, data_created) VALUES (0, '(미지정)', NOW());
-- Codes the program keeps for itself, so user rows start after them: part 1 임의부품 and service item 1
-- 임의정비 (left out of every list, not editable; the finders take them for an unregistered name), each in a
-- category tree of its own under prefix 000 (a part or item sits in a level-2 category), and cash book account 2
-- (매출 수금: left out of the list and balance when receipts and payments are shown with it).
INSERT INTO product_category (code, parent_code, code2, name, lv, cate1_name, cate2_name, data_created) VALUES
  (1, NULL, '000000000', '(미지정)', 0, '', '', NOW()),
  (2, 1, '000001000', '(미지정)', 1, '(미지정)', '', NOW()),
  (3, 2, '000001001', '(미지정)', 2, '(미지정)', '(미지정)', NOW());
INSERT INTO product_m (code, name, prod_cate_code, tax_yn, data_created) VALUES (1, '임의부품', 3, 1, NOW());
INSERT INTO product_d (pcode, ocode) VALUES (1, 1);
INSERT INTO fix_category (code, parent_code, code2, name, lv, cate1_name, cate2_name, data_created) VALUES
  (1, NULL, '000000000', '(미지정)', 0, '', '', NOW()),
  (2, 1, '000001000', '(미지정)', 1, '(미지정)', '', NOW()),
  (3, 2, '000001001', '(미지정)', 2, '(미지정)', '(미지정)', NOW());
INSERT INTO fix_preset_m (code, name, fix_cate_code, data_created) VALUES (1, '임의정비', 3, NOW());
INSERT INTO fix_preset_d (fcode, ocode, tax_type) VALUES (1, 1, 1);
-- Car categories alike: 1 is the top level CarCategoryTable keeps, and a car sits in a level-2 category (the car
-- list and finder join it; CustomerCarSaveWindow gives a new car the lowest level-2 code).
INSERT INTO car_category (code, parent_code, code2, name, lv, cate1_name, cate2_name, data_created) VALUES
  (1, NULL, '000000000', '(미지정)', 0, '', '', NOW()),
  (2, 1, '000001000', '(미지정)', 1, '(미지정)', '', NOW()),
  (3, 2, '000001001', '(미지정)', 2, '(미지정)', '(미지정)', NOW());
-- Car 1 is the system's own car (CustomerCarTable.IsValidDelete refuses it), so a user's first car is deletable;
-- it has no customer, so the car list and finder (INNER JOIN customers) leave it out.
INSERT INTO customer_car (code, ccode, name, number, car_cate_code, data_created) VALUES (1, 0, '(미지정)', '', 3, NOW());
INSERT INTO cashbook_accounts (code, name, `section`, data_created) VALUES (2, '매출 수금', 1, NOW());
-- code_dictionary: the values the code compares with, named as it names them. 4 과세구분 of parts and 5 of
-- service items (TaxType), 6 결제방법 (ReceiveType; 5 and up are the user's own), 7 입력구분 (DataInputPath),
-- 8 예약경로 (ReserveSaveUC), 13 매입 전표구분 (SaleType; 0 shows as GVar.BizModeTitle), 16 작업구분 (PState),
-- 17 예약상태 (ReserveListReportUC), 20 국산/수입 (car_origin), 26 정비 전표구분 (SaleSaveUC).
INSERT INTO code_dictionary (cate_code, code, name) VALUES
  (4, 0, '면세'), (4, 1, '과세'), (4, 2, '영세'),
  (5, 0, '면세'), (5, 1, '과세'),
  (6, 0, '현금'), (6, 1, '카드'), (6, 2, '통장'), (6, 3, '어음'), (6, 4, '상계'),
  (7, 1, '기본 입력'), (7, 2, '전표 이동'), (7, 3, '일자 변경'), (7, 4, '거래처 변경'), (7, 5, '전표 복사'),
  (7, 6, '조회 화면에서 삭제'), (7, 7, '전표 합치기'), (7, 20, '세금계산서에서 자동 생성'), (7, 30, '예약(주문) 내보내기'),
  (7, 31, '주문 상세 -> 정비'), (7, 32, '예약 상세 -> 정비'), (7, 33, '확정 -> 정비'), (7, 34, '확정 -> 접수'),
  (8, 0, '정비예약'), (8, 1, '방문예약'),
  (13, 0, '매입'), (13, 10, '반품'), (13, 11, '폐기'), (13, 12, '교환'), (13, 20, '무상(자재)'), (13, 21, '무상(주문부품)'), (13, 22, '무상(교체)'),
  (16, 0, '일반'), (16, 1, '판금'), (16, 2, '교환'), (16, 3, '도색'), (16, 4, '수리'),
  (17, 0, '신청'), (17, 1, '접수'), (17, 2, '정비중'), (17, 3, '정비완료'), (17, 4, '취소'),
  (20, 0, '국산'), (20, 1, '수입'),
  (26, 0, '정비중'), (26, 1, '정비완료');
-- 30 세무구분 (매출): the tax invoice print window lists code 0 and codes under 20, starts on its default "0"
-- and saves the selected code when it closes (SelectedValue.ToString(), which fails on an empty list). The code
-- names no other entry, so only code 0 is seeded, '(미지정)' as the other code-0 rows.
INSERT INTO code_dictionary (cate_code, code, name) VALUES (30, 0, '(미지정)');
-- Banks, under the financial institution codes that bank accounts (bankbook.bankcode) and customers'
-- accounts name; the bankbook window compares them as text ('004', '031', ...). Nothing in the program
-- enters banks, and the bankbook list and finder join this table.
INSERT INTO bank (code, name, bankalias) VALUES
  ('002', '한국산업은행', '산업'), ('003', 'IBK기업은행', '기업'), ('004', 'KB국민은행', '국민'), ('005', '외환은행', '외환'),
  ('007', '수협은행', '수협'), ('011', 'NH농협은행', '농협'), ('012', '지역농축협', '농축협'), ('020', '우리은행', '우리'),
  ('023', 'SC제일은행', 'SC제일'), ('026', '신한은행(구)', '신한(구)'), ('027', '한국씨티은행', '씨티'), ('031', '대구은행', '대구'),
  ('032', '부산은행', '부산'), ('034', '광주은행', '광주'), ('035', '제주은행', '제주'), ('037', '전북은행', '전북'),
  ('039', '경남은행', '경남'), ('045', '새마을금고', '새마을금고'), ('048', '신협', '신협'), ('050', '저축은행', '저축은행'),
  ('071', '우체국', '우체국'), ('081', '하나은행', '하나'), ('088', '신한은행', '신한'), ('089', '케이뱅크', '케이뱅크'),
  ('090', '카카오뱅크', '카카오뱅크'), ('092', '토스뱅크', '토스뱅크');
-- 권한설정 (AuthoritySetManageUC) lists authority_item under authority_category: the menu categories 10-70 are
-- MainWindow's menu roots in order (50 '업무관리' as AuthorityPatch names it), 0 and 90 the function categories
-- (90 '기능' as the screen's radio button names them, 0 '(미지정)' as the other code-0 rows). The items are the codes
-- the program checks (menu Tags, AuthorityPatch's grants, the literal codes of GetValue/CheckAuth with the _SALE/_BUY
-- of the two-code overload), named by the menu header, the Authority property's comment, the code's own message about
-- the right, or the title or label of what it opens or unlocks; codes the program names nowhere are left out, but for
-- the two that AuthorityPatch grants, listed under their code. View is
-- always settable, input/edit/delete where the patch grants them or the code checks them.
INSERT INTO authority_category (code, name) VALUES
  (0, '(미지정)'), (10, '기초등록'), (20, '정비'), (30, '예약'), (40, '매입'), (50, '업무관리'), (60, '재고'), (70, '도구'), (90, '기능');
INSERT INTO authority_item (code, name, auth_cate_code, view_auth_able, input_auth_able, edit_auth_able, del_auth_able) VALUES
  ('OfficesManageUC', '사업장', 10, 1, 1, 0, 1), ('EmployeesManageUC', '직원등록', 10, 1, 1, 0, 1),
  ('AuthoritySetManageUC', '권한설정', 10, 1, 0, 0, 0), ('StoreHouseManageUC', '창고등록', 10, 1, 1, 0, 1),
  ('FixPresetManageUC', '정비항목', 10, 1, 1, 0, 1), ('ProductManageUC', '부품관리', 10, 1, 1, 0, 1),
  ('FixSettingManageUC', '예약관리', 10, 1, 1, 0, 1), ('CustomersManageUC_BUY', '매입처관리', 10, 1, 1, 1, 1),
  ('CustomersManageUC_SALE', '고객관리', 10, 1, 1, 1, 1), ('CustomerCarManageUC', '고객차량', 10, 1, 1, 0, 1),
  ('CustomerOfficesManageUC', '고객사업장', 10, 1, 1, 0, 1), ('OptionsWindow', '환경설정', 10, 1, 0, 0, 0),
  ('OptionsWindow_DB', '공통 설정', 10, 1, 1, 0, 1), ('OptionsWindow_PC', '직원ID별 설정', 10, 1, 0, 0, 1),
  ('AuthorityUserGroupManageWindow', '권한 사용자 그룹 관리', 10, 1, 1, 0, 1), ('CarCategoryManageWindow', '차량분류관리', 10, 1, 1, 0, 1),
  ('CarOptionsManageWindow', '차량옵션 관리', 10, 1, 1, 0, 1), ('CustomerCategoryManageWindow', '거래처 분류', 10, 1, 1, 0, 1),
  ('CustomersBeginPointManageUC', '거래처 기초 포인트 관리', 10, 1, 1, 0, 1), ('CustomersManageUC', '거래처', 10, 1, 1, 1, 1),
  ('CustomersSaveWindow_Default_Save', '포인트 적립방식', 10, 1, 0, 0, 0), ('DepartManageWindow', '부서', 10, 1, 1, 1, 1),
  ('FixCategoryManageWindow', '정비분류관리', 10, 1, 1, 0, 1), ('InsuranceManageWindow', '보험 관리', 10, 1, 1, 0, 1),
  ('OfficeCategoryManageWindow', '사업장분류 관리', 10, 1, 1, 0, 1), ('Office_X_storehouseWindow', '사업장별 창고지정', 10, 1, 1, 0, 0),
  ('ProductCategoryGroupManageWindow', '부품 분류 그룹', 10, 1, 1, 0, 1), ('ProductCategoryManageWindow', '부품분류관리', 10, 1, 1, 0, 1),
  ('ProductMakerManageWindow', '부품메이커 관리', 10, 1, 1, 0, 1), ('StorehousesCategoryGroupManageWindow', '창고군 그룹관리', 10, 1, 1, 0, 1),
  ('BankbookManageUC', '은행계좌', 10, 1, 1, 0, 0), ('CreditCardManageUC', '신용카드', 10, 1, 1, 0, 0),
  ('EventPriceManageUC', '영업시간 설정', 10, 1, 1, 0, 0),
  ('SaleSaveUC', '정비등록', 20, 1, 1, 0, 0), ('SaleManageUC', '정비관리', 20, 1, 0, 0, 0),
  ('RecvPayManageUC_SALE', '입금등록', 20, 1, 1, 1, 1), ('SaleSaveUC_SALE', '정비전표 등록', 20, 1, 1, 1, 1),
  ('SaleSaveUC_PastDay_SALE', '과거일자 정비전표 수정삭제', 20, 1, 0, 0, 0), ('SaleSaveUC_ShowSum_SALE', '집계숨김설정', 20, 1, 0, 0, 0),
  ('SaleSaveUC_TAXED_EDIT_SALE', '정비전표 수정삭제(계산서 발행분)', 20, 1, 0, 0, 0),
  ('SaleSaveUC_CLOSED_EDIT', '정비전표 수정삭제(명세서 발행분)', 20, 1, 0, 0, 0),
  ('SaleSaveUC_ACNT_EDIT_SALE_EDIT', '정비전표 수정삭제(회계전표 발행분)', 20, 1, 0, 0, 0),
  ('ReceiptManageUC_PastDay_SALE', '과거일자 정비전표 발행(명세표)', 20, 1, 0, 0, 0),
  ('RecvPayPastDay_SALE', '과거일자 입금전표 등록/수정', 20, 1, 0, 0, 0), ('Sale_Enable_MOLIT', '국토부 정비이력 신고', 20, 1, 0, 0, 0),
  ('ReserveSaveUC', '예약등록', 30, 1, 1, 1, 1), ('ReserveListReportUC', '예약현황', 30, 1, 0, 0, 0),
  ('ReserveSaveUC_SALE', '정비예약작성', 30, 1, 1, 1, 0), ('Reserve_ExpAll_SALE', '일괄정비완료', 30, 1, 0, 0, 0),
  ('BuySaveUC', '매입등록', 40, 1, 0, 0, 0), ('RecvPayManageUC_BUY', '출금등록', 40, 1, 1, 1, 1),
  ('SaleSaveUC_BUY', '매입전표 등록', 40, 1, 1, 1, 1), ('SaleSaveUC_PastDay_BUY', '과거일자 매입전표 수정삭제', 40, 1, 0, 0, 0),
  ('SaleSaveUC_ShowSum_BUY', '집계숨김설정', 40, 1, 0, 0, 0), ('BuySaveUC_BUY', '일자변경', 40, 1, 0, 0, 1),
  ('RecvPayPastDay_BUY', '과거일자 출금전표 등록/수정', 40, 1, 0, 0, 0),
  ('SaleTaxManageUC', '세금계산서', 50, 1, 1, 0, 1), ('SaleImmdTaxManageUC', '임의계산서', 50, 1, 1, 0, 1),
  ('ETaxV3ManageUC', '국세청 발행 내역', 50, 1, 1, 0, 1), ('ReceiptCarManageUC', '명세표', 50, 1, 0, 0, 0),
  ('WorkReceiptListManageUC', '입고명세서', 50, 1, 0, 0, 0), ('CarWorkOrdManageUC', '작업지시서', 50, 1, 1, 1, 1),
  ('CarEstimateManageUC', '견적서관리', 50, 1, 1, 1, 1),
  ('StockCheckManageUC', '재고실사', 60, 1, 1, 0, 1),
  ('CashBookSaveUC', '경비입력', 70, 1, 1, 1, 1), ('CashBookAccountsManageWindow', '경비 계정 관리', 70, 1, 1, 0, 1),
  ('SmsSendWindow', '문자보내기', 70, 1, 0, 0, 0), ('ScheduleManageUC', '스케줄', 70, 1, 1, 0, 1),
  ('DataRepairWindow', '점검복구', 70, 1, 0, 0, 0), ('DataBackUpWindow', '데이터 백업', 70, 1, 0, 0, 0),
  ('(GV)BuyPriceShow', '매입가 보기', 90, 1, 0, 0, 0), ('(GV)ExcelExp', '엑셀 내보내기', 90, 1, 0, 0, 0),
  ('(GV)PrintYn', '인쇄', 90, 1, 0, 0, 0), ('(GV)AllOfficeStockView', '전지점재고 조회', 90, 1, 0, 0, 0),
  ('CustomerEditBaseBalance', '신규거래처기초잔액 수정', 90, 1, 0, 0, 1), ('PointEditLimit', '포인트 수정 제한', 90, 1, 0, 0, 0),
  ('OtherOfficeBPriceHide', '타사업장 매입가 숨김', 90, 1, 0, 0, 0), ('VisibleCustBuyInfo', '매입처 정보 보이기', 90, 1, 0, 0, 0),
  ('BuySaleSearchSlip', '전표검색', 90, 1, 0, 0, 0), ('Other_ID_Login', '다른 ID로 로그인', 90, 1, 0, 0, 0),
  ('RecvPaySlipManageUC', '상계처리', 90, 1, 1, 0, 1), ('StockCheckInitDiff', '재고조사-전상품제로세팅', 90, 1, 0, 0, 0),
  ('(GV)OfficeComboBoxEnabledView', '(GV)OfficeComboBoxEnabledView', 90, 1, 0, 0, 0),
  ('SaleSaveNotRegisterForNoStock', 'SaleSaveNotRegisterForNoStock', 90, 1, 0, 0, 0);
