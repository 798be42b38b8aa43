-- InitialSettingData.sql: the rows every job reads (PostgreSQL, run as db9pm2c in db9pm2c). Licence rows stay empty: the installation starts unlicensed.
INSERT INTO dbo."Configuration" ("SettingName", "SettingValue") VALUES
  ('DatabaseVersion', '5.0.6'), ('License_Times', ''), ('Machine_Code', ''), ('License_Code', ''), ('Machine_SN', ''), ('License_SN', ''), ('License_Decryption_Key', ''),
  ('MachineCode', ''), ('OrderTempLate', '[]'), ('FactoryTempLate', '[]'), ('order', '[]'), ('factory', '[]'), ('DeliveryType', '送货上门,客户自提,快递物流'),
  ('计税比例', '5000+0,3,0|3000,10,210|12000,20,1410|25000,25,2660|35000,30,4410|55000,35,7160|80000,45,15160');
INSERT INTO dbo."CompanyConfiguration" ("SettingName", "SettingValue") VALUES
  ('CompanyNameOnReport', ''), ('CompanyPhoneNumberOnReport', ''), ('CompanyAddressOnReport', ''), ('CompanyPostCodeOnReport', ''), ('CompanyLogoOnReport', ''),
  ('PhoneFaxOnReport', ''), ('AddressOnReport', ''), ('PostCodeOnReport', ''), ('ReceiveNoticeByMail', '0'), ('PageSize', '20'),
  ('PrintDeliveryEmptyRow', '0'), ('PrintDeliveryEmptyRowNumber', '0'), ('PrintOrderEmptyRow', '0'), ('PrintOrderEmptyRowNumber', '0'), ('PrintInstallEmptyRow', '0'), ('PrintInstallEmptyRowNumber', '0'),
  ('EnableOrder', 'True,True'), ('EnableFactoryOrder', 'True,True'), ('EnableOrderModel', 'True,True'), ('EnableFactoryOrderModel', 'True,True'), ('OrderEditDefaultModel', '1'),
  ('PrintDeliveryMethod', '1'), ('PrintOrderMethod', '1'), ('PrintInstallMethod', '1'), ('ImgOnDeliveryPrint', ''), ('ImgOnOrderPrint', ''), ('ImgOnInstallPrint', ''),
  ('DeductStock', 'False'), ('DeductStockLessThenZero', 'False'),
  ('PrintDeliveryOrderNo', 'True'), ('PrintDeliveryMaterial', 'True'), ('PrintDeliveryUnit', 'True'), ('PrintDeliveryMemo', 'True'), ('PrintDeliveryOrderMemo', 'True'), ('PrintDeliveryCategory', 'True'),
  ('PrintDeliveryShowPersonalPhone', 'False'), ('PrintDeliveryTransactionDate', 'True'), ('PrintDeliveryDetail', 'True'),
  ('PrintOrderOrderNo', 'True'), ('PrintOrderMaterial', 'True'), ('PrintOrderUnit', 'True'), ('PrintOrderMemo', 'True'), ('PrintOrderOrderMemo', 'True'), ('PrintOrderCategory', 'True'),
  ('PrintInstallOrderNo', 'True'), ('PrintInstallMaterial', 'True'), ('PrintInstallUnit', 'True'), ('PrintInstallMemo', 'True'), ('PrintInstallOrderMemo', 'True'), ('PrintInstallCategory', 'True'),
  ('WidthUnit', '米'), ('UnitYardMeter', '米'), ('ShowCustomerCategory', 'False'), ('PrintDeliveryBottomText', ''), ('PrintCommonFontSize', '12'), ('PrintCommonMargin', '10,10,10,10'),
  ('PrintCommonFontName', 'Arial'), ('ShowSimpleFactoryItem', 'False'), ('ShowRightFactoryItem', 'False'), ('EnableWorkFlow', 'True'), ('ShowOrderTotalAmount', 'True'),
  ('ShowOrderDueDay', 'True'), ('ShowCustomer_Flag', 'True'), ('PerformanceCalculationType', '1'), ('PerformanceCalculationRatio', '0'), ('ProduceProcessType', 'WorkFlow'), ('WorkFlowProcess', '1');
INSERT INTO dbo."RoleGroup" ("RoleGroupNo", "RoleGroupName") VALUES ('P00', '基本权限'), ('P01', '客户订单'), ('P02', '外协订单'), ('P03', '客户外协'), ('P04', '财务收支'), ('P05', '人力资源'), ('P06', '统计报表'), ('P07', '系统配置'), ('P08', '库存管理'), ('P09', '其它');
INSERT INTO dbo."Permission" ("PermissionNo", "RoleGroupNo", "PermissionName", "IsDefault") VALUES
  ('P0000', 'P00', '仅记录日志', 1), ('P0101', 'P01', '订单查询', 1), ('P0102', 'P01', '订单创建', 0), ('P0103', 'P01', '订单编辑', 0), ('P0104', 'P01', '订单删除', 0), ('P0105', 'P01', '订单支付', 0),
  ('P0106', 'P01', '订单流转', 0), ('P0107', 'P01', '价格查询', 0), ('P0109', 'P01', '订单回收站', 0), ('P0110', 'P01', '订单金额显示', 0), ('P0111', 'P01', '附件上传', 0), ('P0112', 'P01', '附件删除', 0),
  ('P0113', 'P01', '报价单管理', 0), ('P0114', 'P01', '显示联系人', 0), ('P0117', 'P01', '报价单打印', 0), ('P0201', 'P02', '订单查询', 0), ('P0202', 'P02', '订单创建', 0), ('P0203', 'P02', '订单编辑', 0),
  ('P0204', 'P02', '订单删除', 0), ('P0205', 'P02', '订单支付', 0), ('P0206', 'P02', '完工设置', 0), ('P0207', 'P02', '价格查询', 0), ('P0209', 'P02', '订单回收站', 0), ('P0210', 'P02', '订单金额显示', 0),
  ('P0211', 'P02', '附件上传', 0), ('P0212', 'P02', '附件删除', 0), ('P0301', 'P03', '客户管理', 0), ('P0302', 'P03', '客户创建', 0), ('P0303', 'P03', '客户编辑', 0), ('P0304', 'P03', '客户删除', 0),
  ('P0305', 'P03', '联系人查询', 0), ('P0306', 'P03', '联系人创建', 0), ('P0307', 'P03', '联系人编辑', 0), ('P0308', 'P03', '联系人删除', 0), ('P0309', 'P03', '客户密码重置', 0), ('P0310', 'P03', '客户充值', 0),
  ('P0311', 'P03', '客户导入', 0), ('P0312', 'P03', '外协管理', 0), ('P0313', 'P03', '客户报价', 0), ('P0314', 'P03', '外协报价', 0), ('P0401', 'P04', '科目管理', 0), ('P0402', 'P04', '收支明细查询', 0),
  ('P0403', 'P04', '收支报表', 0), ('P0404', 'P04', '客户对账', 0), ('P0405', 'P04', '外协对账', 0), ('P0406', 'P04', '供应商对账', 0), ('P0407', 'P04', '订单成本核算', 0), ('P0408', 'P04', '订单账龄统计', 0),
  ('P0409', 'P04', '订单收款明细', 0), ('P0410', 'P04', '客户欠款统计', 0), ('P0411', 'P04', '绩效分配', 0), ('P0412', 'P04', '收支明细新增', 0), ('P0413', 'P04', '收支明细编辑', 0), ('P0414', 'P04', '收支明细删除', 0),
  ('P0501', 'P05', '部门管理', 0), ('P0502', 'P05', '员工管理', 0), ('P0503', 'P05', '薪酬配置', 0), ('P0504', 'P05', '工资管理', 0), ('P0601', 'P06', '分类统计', 0), ('P0602', 'P06', '客户排名', 0),
  ('P0603', 'P06', '客户趋势', 0), ('P0604', 'P06', '逐月业绩', 0), ('P0605', 'P06', '员工绩效', 0), ('P0606', 'P06', '订单成本分析', 0), ('P0702', 'P07', '参数设置', 0), ('P0703', 'P07', '软件授权', 0),
  ('P0704', 'P07', '模板配置', 0), ('P0705', 'P07', '流程配置', 0), ('P0706', 'P07', '支付方式', 0), ('P0707', 'P07', '客户订单状态', 0), ('P0708', 'P07', '计价单位', 0), ('P0709', 'P07', '数据库备份', 0),
  ('P0801', 'P08', '材料管理', 0), ('P0802', 'P08', '进货管理', 0), ('P0803', 'P08', '出库管理', 0), ('P0804', 'P08', '进货单审核', 0), ('P0805', 'P08', '出库单审核', 0), ('P0806', 'P08', '供应商管理', 0),
  ('P0807', 'P08', '库存查询', 0), ('P0902', 'P09', '显示客户联系人', 0);
INSERT INTO dbo."OrderStatus" ("StatusNo", "StatusName", "IsSystemReversed", "Icon", "IsBegin", "IsEnd") VALUES
  (1, 'Bestellung erstellt', true, '', true, false), (2, '生产中', true, '', false, false), (10, '已下单', true, '', false, false), (99, 'Bestellung abgeschlossen', true, '', false, true);
INSERT INTO dbo."PaymentType" ("TypeName", "IsSystemReversed") VALUES ('现金', 0), ('银行转账', 0), ('微信支付', 0), ('支付宝', 0), ('预存款', 1);
INSERT INTO dbo."FactoryPaymentType" ("TypeName", "IsSystemReserved") VALUES ('现金', 0), ('银行转账', 0), ('微信支付', 0), ('支付宝', 0);
INSERT INTO dbo."PriceUnit" ("Name", "PriceType", "UseCount", "Creator") VALUES ('平方米', 1, 0, 'System'), ('米', 2, 0, 'System'), ('件', 3, 0, 'System'), ('个', 3, 0, 'System'), ('周长米', 4, 0, 'System');
INSERT INTO dbo."WorkFlow" ("WorkFlowNo", "WorkFlowName", "WorkFlowDescription", "IsActive") VALUES (1, '默认流程', '下单、制作、完成', true);
INSERT INTO dbo."WorkFlowStep" ("WorkFlowStepNo", "WorkFlowStepName", "WorkFlowNo", "CanMarkComplete", "FollowupSteps", "StatusNo", "DepartmentNos", "UserIds", "SN", "IsSystemReserved", "IsBeginPoint", "IsEndPoint", "CtPercent", "CtInvolved") VALUES
  (20, '下单', 1, false, '21', 10, '', '', '0', true, false, false, NULL, false),
  (21, 'Bestellung erstellt', 1, false, '22', 1, '', '', '1', true, true, false, 100, true),
  (22, 'Bestellung abgeschlossen', 1, true, '', 99, '', '', '100', true, false, true, NULL, false);
INSERT INTO dbo."SystemSetting" ("SettingName", "SettingValue2") VALUES
  ('养老保险', 'False,False,False,False,0,0,0'), ('公积金', '0,0'), ('医疗保险', '0,0'), ('生育保险', '0,0'), ('工伤保险', '0,0'), ('失业保险', '0,0'), ('个税起征点', '0,0');
INSERT INTO dbo."CompanySalarySetting" ("SettingType", "SettingValue") VALUES (0, '0,0,0,0'), (1, '0,0,0,0'), (2, '0,0,0,0'), (3, '0,0,0,0'), (4, '0,0,0,0'), (5, '0,0,0,0'), (10, '0,0,0,0');
SELECT setval(pg_get_serial_sequence('dbo."OrderStatus"', 'StatusNo'), 99), setval(pg_get_serial_sequence('dbo."WorkFlow"', 'WorkFlowNo'), 1),
  setval(pg_get_serial_sequence('dbo."WorkFlowStep"', 'WorkFlowStepNo'), 22);
