-- InitialStructure.sql: schema dbo of db9pm2c (PostgreSQL, run as db9pm2c in db9pm2c): compatibility functions for the T-SQL the
-- SQL Server stand-in passes on, one table per entity class in Database/, the tables the code's raw SQL names, and the stored procedures.
CREATE SCHEMA dbo;
SET search_path = dbo, public;
CREATE COLLATION dbo.ci (provider = icu, locale = 'und-u-ks-level2', deterministic = false);
CREATE FUNCTION dbo.len(s text) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT length(rtrim($1)) $$;
CREATE FUNCTION dbo.charindex(n text, h text) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT strpos($2, $1) $$;
CREATE FUNCTION dbo.charindex(n text, h text, s integer) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT CASE WHEN strpos(substr($2, greatest($3, 1)), $1) = 0 THEN 0 ELSE strpos(substr($2, greatest($3, 1)), $1) + greatest($3, 1) - 1 END $$;
CREATE FUNCTION dbo.datepart_name(p text) RETURNS text LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE lower($1) WHEN 'yy' THEN 'year' WHEN 'yyyy' THEN 'year' WHEN 'qq' THEN 'quarter' WHEN 'q' THEN 'quarter' WHEN 'mm' THEN 'month' WHEN 'm' THEN 'month'
    WHEN 'dy' THEN 'dayofyear' WHEN 'y' THEN 'dayofyear' WHEN 'dd' THEN 'day' WHEN 'd' THEN 'day' WHEN 'wk' THEN 'week' WHEN 'ww' THEN 'week' WHEN 'dw' THEN 'weekday'
    WHEN 'hh' THEN 'hour' WHEN 'mi' THEN 'minute' WHEN 'n' THEN 'minute' WHEN 'ss' THEN 'second' WHEN 's' THEN 'second' WHEN 'ms' THEN 'millisecond' ELSE lower($1) END $$;
CREATE FUNCTION dbo.datepart(p text, d timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE dbo.datepart_name($1) WHEN 'dayofyear' THEN extract(doy FROM $2) WHEN 'weekday' THEN extract(dow FROM $2) + 1
    WHEN 'week' THEN (extract(doy FROM $2) + extract(dow FROM date_trunc('year', $2)) + 6)::integer / 7 WHEN 'second' THEN floor(extract(second FROM $2))
    WHEN 'millisecond' THEN floor(extract(milliseconds FROM $2))::integer % 1000 ELSE date_part(dbo.datepart_name($1), $2) END::integer $$;
CREATE FUNCTION dbo.dateadd(p text, n double precision, d timestamp) RETURNS timestamp LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE dbo.datepart_name($1) WHEN 'year' THEN $3 + make_interval(years => trunc($2)::integer) WHEN 'quarter' THEN $3 + make_interval(months => 3 * trunc($2)::integer)
    WHEN 'month' THEN $3 + make_interval(months => trunc($2)::integer) WHEN 'week' THEN $3 + make_interval(weeks => trunc($2)::integer)
    WHEN 'hour' THEN $3 + make_interval(hours => trunc($2)::integer) WHEN 'minute' THEN $3 + make_interval(mins => trunc($2)::integer)
    WHEN 'second' THEN $3 + make_interval(secs => trunc($2)) WHEN 'millisecond' THEN $3 + make_interval(secs => trunc($2) / 1000)
    ELSE $3 + make_interval(days => trunc($2)::integer) END $$;
CREATE FUNCTION dbo.datediff(p text, a timestamp, b timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE dbo.datepart_name($1) WHEN 'year' THEN extract(year FROM $3) - extract(year FROM $2)
    WHEN 'quarter' THEN (extract(year FROM $3) - extract(year FROM $2)) * 4 + extract(quarter FROM $3) - extract(quarter FROM $2)
    WHEN 'month' THEN (extract(year FROM $3) - extract(year FROM $2)) * 12 + extract(month FROM $3) - extract(month FROM $2)
    WHEN 'week' THEN (($3::date - extract(dow FROM $3)::integer) - ($2::date - extract(dow FROM $2)::integer)) / 7
    WHEN 'hour' THEN extract(epoch FROM date_trunc('hour', $3) - date_trunc('hour', $2)) / 3600
    WHEN 'minute' THEN extract(epoch FROM date_trunc('minute', $3) - date_trunc('minute', $2)) / 60
    WHEN 'second' THEN extract(epoch FROM date_trunc('second', $3) - date_trunc('second', $2))
    WHEN 'millisecond' THEN extract(epoch FROM $3 - $2) * 1000
    ELSE $3::date - $2::date END::integer $$;
CREATE FUNCTION dbo.year(d timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT extract(year FROM $1)::integer $$;
CREATE FUNCTION dbo.month(d timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT extract(month FROM $1)::integer $$;
CREATE FUNCTION dbo.day(d timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT extract(day FROM $1)::integer $$;
CREATE FUNCTION dbo.str(x double precision, l integer DEFAULT 10, d integer DEFAULT 0) RETURNS text LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE WHEN $1 IS NULL THEN NULL WHEN length(to_char($1::numeric, 'FM999999999999999990' || CASE WHEN least($3, 16) > 0 THEN '.' || repeat('0', least($3, 16)) ELSE '' END)) > $2 THEN repeat('*', $2)
    ELSE lpad(to_char($1::numeric, 'FM999999999999999990' || CASE WHEN least($3, 16) > 0 THEN '.' || repeat('0', least($3, 16)) ELSE '' END), $2) END $$;
CREATE FUNCTION dbo.sysdatetime() RETURNS timestamp LANGUAGE sql STABLE AS $$ SELECT localtimestamp $$;
CREATE FUNCTION dbo.getdate() RETURNS timestamp LANGUAGE sql STABLE AS $$ SELECT localtimestamp $$;
CREATE FUNCTION dbo.sysutcdatetime() RETURNS timestamp LANGUAGE sql STABLE AS $$ SELECT (now() AT TIME ZONE 'UTC') $$;
CREATE FUNCTION dbo.getutcdate() RETURNS timestamp LANGUAGE sql STABLE AS $$ SELECT (now() AT TIME ZONE 'UTC') $$;
CREATE FUNCTION dbo.isnull(a anycompatible, b anycompatible) RETURNS anycompatible LANGUAGE sql IMMUTABLE AS $$ SELECT coalesce($1, $2) $$;
CREATE FUNCTION dbo.newid() RETURNS uuid LANGUAGE sql VOLATILE AS $$ SELECT gen_random_uuid() $$;
CREATE FUNCTION dbo.replicate(s text, n integer) RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT repeat($1, $2) $$;
CREATE FUNCTION dbo.space(n integer) RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT repeat(' ', $1) $$;
CREATE FUNCTION dbo.square(x double precision) RETURNS double precision LANGUAGE sql IMMUTABLE AS $$ SELECT $1 * $1 $$;
CREATE FUNCTION dbo.text_add(a text, b text) RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT $1 || $2 $$;
CREATE OPERATOR dbo.+ (LEFTARG = text, RIGHTARG = text, FUNCTION = dbo.text_add);
CREATE FUNCTION dbo.bool_eq_int(a boolean, b integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT $1 = ($2 <> 0) $$;
CREATE FUNCTION dbo.int_eq_bool(a integer, b boolean) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT ($1 <> 0) = $2 $$;
CREATE FUNCTION dbo.bool_ne_int(a boolean, b integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT $1 <> ($2 <> 0) $$;
CREATE FUNCTION dbo.int_ne_bool(a integer, b boolean) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT ($1 <> 0) <> $2 $$;
CREATE OPERATOR dbo.= (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = dbo.bool_eq_int, COMMUTATOR = OPERATOR(dbo.=), NEGATOR = OPERATOR(dbo.<>));
CREATE OPERATOR dbo.= (LEFTARG = integer, RIGHTARG = boolean, FUNCTION = dbo.int_eq_bool, COMMUTATOR = OPERATOR(dbo.=), NEGATOR = OPERATOR(dbo.<>));
CREATE OPERATOR dbo.<> (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = dbo.bool_ne_int, COMMUTATOR = OPERATOR(dbo.<>), NEGATOR = OPERATOR(dbo.=));
CREATE OPERATOR dbo.<> (LEFTARG = integer, RIGHTARG = boolean, FUNCTION = dbo.int_ne_bool, COMMUTATOR = OPERATOR(dbo.<>), NEGATOR = OPERATOR(dbo.=));
CREATE TABLE dbo."AccountTitle" ("AccountTitleNo" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "AccountTitleName" text, "AccountTitleType" text, "Memo" text, "IsActive" boolean NOT NULL DEFAULT false, "AutoMemo" text, "Creator" text, "Createtime" timestamp NOT NULL DEFAULT localtimestamp);
CREATE TABLE dbo."CompanyAccount" ("CompanyAccountNo" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "AccountTitleNo" integer NOT NULL DEFAULT 0, "TransactionDate" timestamp NOT NULL DEFAULT localtimestamp, "Amount" numeric(18,4) NOT NULL DEFAULT 0, "Memo" text, "IsActive" boolean NOT NULL DEFAULT false, "AutoMemo" text, "Creator" text, "Createtime" timestamp NOT NULL DEFAULT localtimestamp);
CREATE TABLE dbo."CompanyConfiguration" ("SettingName" text COLLATE dbo.ci NOT NULL PRIMARY KEY, "SettingValue" text);
CREATE TABLE dbo."CompanySalarySetting" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "SettingType" integer NOT NULL DEFAULT 0, "SettingValue" text);
CREATE TABLE dbo."Configuration" ("SettingName" text COLLATE dbo.ci NOT NULL PRIMARY KEY, "SettingValue" text);
CREATE TABLE dbo."Contact" ("ContactNo" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "ContactName" text, "Phone" text, "Mobile" text, "Email" text, "IsActive" boolean NOT NULL DEFAULT false, "CustomerNo" integer NOT NULL DEFAULT 0, "SearchKey" text, "QQ" text, "Other" text, "IsMain" boolean NOT NULL DEFAULT false);
CREATE TABLE dbo."Customer" ("CustomerNo" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "CustomerFullName" text, "CustomerShortName" text, "Description" text, "IsOrganization" boolean NOT NULL DEFAULT false, "IsActive" boolean NOT NULL DEFAULT false, "SearchKey" text, "CreatedDate" timestamp NOT NULL DEFAULT localtimestamp, "Address" text, "Phone" text, "LoginId" text, "CanLogin" boolean NOT NULL DEFAULT false, "Password" text, "Balance" numeric(18,4) NOT NULL DEFAULT 0, "UseBalanceFirst" boolean NOT NULL DEFAULT false, "CategoryId" integer);
CREATE TABLE dbo."CustomerCategory" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "Name" text, "Color" text, "IsActive" boolean NOT NULL DEFAULT false);
CREATE TABLE dbo."CustomerDeposit" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "CustomerNo" integer NOT NULL DEFAULT 0, "RealAmount" numeric(18,4) NOT NULL DEFAULT 0, "FreeAmount" numeric(18,4) NOT NULL DEFAULT 0, "Memo" text, "LogMessage" text, "Creator" text, "CreateTime" timestamp NOT NULL DEFAULT localtimestamp);
CREATE TABLE dbo."CustomerMaterial" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "CustomerNo" integer NOT NULL DEFAULT 0, "MaterialId" integer NOT NULL DEFAULT 0, "SailPrice" numeric(18,4));
CREATE TABLE dbo."Department" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "DepartmentName" text, "ParentDepartmentId" integer, "IsRoot" boolean NOT NULL DEFAULT false, "IsActive" boolean NOT NULL DEFAULT false, "Memo" text);
CREATE TABLE dbo."Employee" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "EmployeeName" text, "EmployeeNo" text, "DepartmentId" integer NOT NULL DEFAULT 0, "Position" text, "Birthday" timestamp, "Gender" boolean, "IdCardNo" text, "OnboardDate" timestamp, "EmployeeType" integer NOT NULL DEFAULT 0, "EmployeeStatus" integer NOT NULL DEFAULT 0, "PositiveDate" timestamp, "LeaveDate" timestamp, "OfficePhone" text, "Mobile" text, "Email" text, "Qualifications" integer NOT NULL DEFAULT 0, "Country" integer NOT NULL DEFAULT 0, "Nationality" integer NOT NULL DEFAULT 0, "PoliticsStatus" integer NOT NULL DEFAULT 0, "MaritalStatus" integer NOT NULL DEFAULT 0, "EmergencyContact" text, "EmergencyRelation" integer NOT NULL DEFAULT 0, "EmergencyPhone" text, "FamilyAddress" text, "HuKou" text, "Memo" text, "Face" text);
CREATE TABLE dbo."EmployeeLog" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "LogType" integer NOT NULL DEFAULT 0, "LogMessage" text, "Operator" text, "CreateDate" timestamp NOT NULL DEFAULT localtimestamp, "EmployeeId" integer NOT NULL DEFAULT 0);
CREATE TABLE dbo."EmployeeSalary" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "EmployeeId" integer NOT NULL DEFAULT 0, "MonthSn" text, "AdjustName" text, "AdustAmount" numeric(18,4) NOT NULL DEFAULT 0, "SalaryStatus" integer NOT NULL DEFAULT 0, "PerformanceAmount" numeric(18,4) NOT NULL DEFAULT 0, "IncomeTax" numeric(18,4) NOT NULL DEFAULT 0, "TotalCost" numeric(18,4) NOT NULL DEFAULT 0, "NetPay" numeric(18,4) NOT NULL DEFAULT 0, "BaseSalary" numeric(18,4) NOT NULL DEFAULT 0);
CREATE TABLE dbo."EmployeeSalaryAllowance" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "EmployeeSalaryId" integer NOT NULL DEFAULT 0, "AllowanceName" text, "AllowanceAmount" numeric(18,4) NOT NULL DEFAULT 0);
CREATE TABLE dbo."EmployeeSalaryDeduct" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "EmployeeSalaryId" integer NOT NULL DEFAULT 0, "DeductName" text, "DeductAmount" numeric(18,4) NOT NULL DEFAULT 0);
CREATE TABLE dbo."EmployeeSalaryInsurance" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "EmployeeSalaryId" integer NOT NULL DEFAULT 0, "InsuranceType" integer NOT NULL DEFAULT 0, "InsuranceAmountP" numeric(18,4) NOT NULL DEFAULT 0, "InsuranceAmountC" numeric(18,4) NOT NULL DEFAULT 0);
CREATE TABLE dbo."EmployeeSalarySetting" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "EmployeeId" integer NOT NULL DEFAULT 0, "SettingType" integer NOT NULL DEFAULT 0, "SettingName" text COLLATE dbo.ci, "SettingValue" text);
CREATE TABLE dbo."Factory" ("FactoryNo" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "FactoryName" text, "SearchKey" text, "Contact" text, "Phone" text, "Mobile" text, "QQ" text, "Other" text, "Description" text, "IsActive" boolean NOT NULL DEFAULT false);
CREATE TABLE dbo."FactoryMaterial" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "FactoryNo" integer NOT NULL DEFAULT 0, "MaterialId" integer NOT NULL DEFAULT 0, "SailPrice" numeric(18,4));
CREATE TABLE dbo."FactoryOrder" ("FactoryOrderNo" text NOT NULL PRIMARY KEY, "OrderName" text, "Contact" text, "PaymentStatus" text, "FactoryNo" integer NOT NULL DEFAULT 0, "MarketAmount" numeric(18,4) NOT NULL DEFAULT 0, "Amount" numeric(18,4) NOT NULL DEFAULT 0, "Discount" numeric(18,4), "Paid" numeric(18,4), "TrackUser" integer NOT NULL DEFAULT 0, "Creator" text, "TransactionDate" timestamp NOT NULL DEFAULT localtimestamp, "IsDeleted" boolean NOT NULL DEFAULT false, "Memo" text, "OrderStatus" integer NOT NULL DEFAULT 0, "ExpectDeliveryDate" timestamp, "TemplateId" integer, "CreateTime" timestamp NOT NULL DEFAULT localtimestamp, "IsInvoiced" boolean NOT NULL DEFAULT false, "EditModel" integer NOT NULL DEFAULT 0, "WidthUnit" text, "TemplateType" integer NOT NULL DEFAULT 0, "TemplateNo" integer, "FeeDesign" numeric(18,4), "FeeDelivery" numeric(18,4), "FeeInstallation" numeric(18,4), "FeeTax" numeric(18,4), "FeeOther" numeric(18,4));
CREATE TABLE dbo."FactoryOrderAttachment" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "FactoryOrderNo" text, "FileName" text, "FilePath" text, "Creator" text, "CreateTime" timestamp NOT NULL DEFAULT localtimestamp, "IsDeleted" boolean NOT NULL DEFAULT false, "IsPublic" boolean NOT NULL DEFAULT false, "FileTypeImage" text, "ThumbnailPath" text, "ThumbnailUrl" text, "FileUrl" text, "FileSize" numeric(18,4));
CREATE TABLE dbo."FactoryOrderDetail" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "OrderName" text, "FactoryOrderNo" text, "Detail" text, "DetailText" text, "Category" text, "ReportCategory" text, "Number" numeric(18,4) NOT NULL DEFAULT 0, "Price" numeric(18,4) NOT NULL DEFAULT 0, "Amount" numeric(18,4) NOT NULL DEFAULT 0, "Memo" text, "CreateTime" timestamp NOT NULL DEFAULT localtimestamp, "PriceUnitId" integer, "MaterialId" integer, "Technic" text, "TechnicText" text);
CREATE TABLE dbo."FactoryOrderLog" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "FactoryOrderNo" text, "UserName" text, "Operation" text, "LogDate" timestamp NOT NULL DEFAULT localtimestamp);
CREATE TABLE dbo."FactoryOrderPayment" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "FactoryOrderNo" text, "Amount" numeric(18,4) NOT NULL DEFAULT 0, "PaymentType" text, "Creator" text, "CreateTime" timestamp NOT NULL DEFAULT localtimestamp, "Memo" text);
CREATE TABLE dbo."FactoryPaymentType" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "TypeName" text, "IsSystemReserved" integer NOT NULL DEFAULT 0);
CREATE TABLE dbo."FactoryTemplate" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "Template" text, "CreateDate" timestamp NOT NULL DEFAULT localtimestamp, "Creator" text);
CREATE TABLE dbo."Material" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "Name" text, "CategoryId" integer NOT NULL DEFAULT 0, "CostPrice" numeric(18,4) NOT NULL DEFAULT 0, "SailPrice" numeric(18,4) NOT NULL DEFAULT 0, "PriceUnitId" integer NOT NULL DEFAULT 0, "ForStock" boolean NOT NULL DEFAULT false, "ForOrder" boolean NOT NULL DEFAULT false, "StockMaterialId" integer, "SafetyStock" numeric(18,4), "Creator" text, "CreateTime" timestamp NOT NULL DEFAULT localtimestamp, "IsActive" boolean NOT NULL DEFAULT false, "Memo" text, "FactoryPrice" numeric(18,4) NOT NULL DEFAULT 0, "Code" text, "Description" text, "Specification" text, "ModelNumber" text, "Nature" text);
CREATE TABLE dbo."MaterialCategory" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "Name" text, "IsActive" boolean NOT NULL DEFAULT false, "Creator" text, "CreateTime" timestamp NOT NULL DEFAULT localtimestamp, "CategoryNumber" text);
CREATE TABLE dbo."MaterialTechnic" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "MaterialId" integer NOT NULL DEFAULT 0, "TechnicId" integer NOT NULL DEFAULT 0, "SailPrice" numeric(18,4) NOT NULL DEFAULT 0, "FactoryPrice" numeric(18,4) NOT NULL DEFAULT 0, "CostPrice" numeric(18,4) NOT NULL DEFAULT 0);
CREATE TABLE dbo."Order" ("OrderNo" text NOT NULL PRIMARY KEY, "OrderName" text, "CustomerNo" integer NOT NULL DEFAULT 0, "ContactNo" integer, "Contact" text, "QueryCode" text, "NoteNo" text, "TransactionDate" timestamp NOT NULL DEFAULT localtimestamp, "ExpectDeliveryDate" timestamp, "CompletionDate" timestamp, "MarketAmount" numeric(18,4) NOT NULL DEFAULT 0, "Amount" numeric(18,4) NOT NULL DEFAULT 0, "Discount" numeric(18,4), "Paid" numeric(18,4), "PaymentStatus" text, "IsInvoiced" boolean NOT NULL DEFAULT false, "IsActive" boolean NOT NULL DEFAULT false, "Approved" boolean NOT NULL DEFAULT false, "IsDelivery" boolean NOT NULL DEFAULT false, "DeliveryType" text, "DeliveryAddress" text, "InstallMemo" text, "Memo" text, "OrderStatusNo" integer NOT NULL DEFAULT 0, "WorkFlowNo" integer, "WorkFlowStepNo" integer, "TemplateNo" integer, "OrderTemplate" text, "EditModel" integer NOT NULL DEFAULT 0, "WidthUnit" text, "RecordChannel" integer NOT NULL DEFAULT 0, "CreatorId" integer NOT NULL DEFAULT 0, "Creator" text, "CreatedTime" timestamp NOT NULL DEFAULT localtimestamp, "FeeDesign" numeric(18,4), "FeeDelivery" numeric(18,4), "FeeInstallation" numeric(18,4), "FeeTax" numeric(18,4), "FeeOther" numeric(18,4), "TaxType" integer, "TaxRatio" numeric(18,4), "TaxAmount" numeric(18,4), "CtStatus" boolean, "CtType" integer, "CtRatio" numeric(18,4), "CtAmount" numeric(18,4));
CREATE TABLE dbo."OrderAttachment" ("AttachmentNo" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "OrderNo" text, "FileName" text, "FilePath" text, "Creator" text, "Createtime" timestamp NOT NULL DEFAULT localtimestamp, "IsDeleted" boolean NOT NULL DEFAULT false, "FileTypeImage" text, "UploadByCustomer" boolean NOT NULL DEFAULT false, "ThumbnailPath" text, "ThumbnailUrl" text, "FileUrl" text, "FileSize" numeric(18,4));
CREATE TABLE dbo."OrderCost" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "OrderNo" text, "FeeDesign" numeric(18,4), "FeeMaterial" numeric(18,4), "FeeProcessing" numeric(18,4), "FeeFactory" numeric(18,4), "FeeCommission" numeric(18,4), "FeeCommunication" numeric(18,4), "FeeInstallation" numeric(18,4), "FeeTax" numeric(18,4), "FeeOther" numeric(18,4), "TotalFee" numeric(18,4), "Memo" text);
CREATE TABLE dbo."OrderDetail" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "OrderNo" text, "Detail" text, "DetailText" text, "Category" text, "CategoryName" text, "ReportCategory" text, "Number" numeric(18,4) NOT NULL DEFAULT 0, "Price" numeric(18,4) NOT NULL DEFAULT 0, "Amount" numeric(18,4) NOT NULL DEFAULT 0, "Memo" text, "CreateTime" timestamp NOT NULL DEFAULT localtimestamp, "OrderName" text, "PriceUnitId" integer, "MaterialId" integer, "MaterialCostPrice" numeric(18,4), "MaterialName" text, "StockNumber" numeric(18,4), "Technic" text, "TechnicText" text, "NoShow" boolean NOT NULL DEFAULT false, "IsAccessory" boolean, "IsDeleted" boolean NOT NULL DEFAULT false);
CREATE TABLE dbo."OrderFactoryOrder" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "OrderNo" text, "FactoryOrderNo" text);
CREATE TABLE dbo."OrderFlow" ("OrderFlowNo" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "OrderNo" text, "WorkFlowNo" integer NOT NULL DEFAULT 0, "WorkFlowStepNo" integer NOT NULL DEFAULT 0, "BeginDate" timestamp, "EndDate" timestamp, "UserId" integer, "UserName" text, "IsFinished" boolean NOT NULL DEFAULT false, "Memo" text);
CREATE TABLE dbo."OrderLog" ("OrderLogNo" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "OrderNo" text, "UserName" text, "Operation" text, "LogDate" timestamp NOT NULL DEFAULT localtimestamp, "IsPublic" boolean NOT NULL DEFAULT false, "IsDeleted" boolean NOT NULL DEFAULT false);
CREATE TABLE dbo."OrderMemo" ("MemoNo" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "OrderNo" text, "Memo" text, "Creator" text, "Createtime" timestamp NOT NULL DEFAULT localtimestamp);
CREATE TABLE dbo."OrderPayment" ("PaymentNo" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "OrderNo" text, "Amount" numeric(18,4) NOT NULL DEFAULT 0, "PaymentType" text, "Creator" text, "CreateTime" timestamp NOT NULL DEFAULT localtimestamp, "Memo" text);
CREATE TABLE dbo."OrderStatus" ("StatusNo" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "StatusName" text, "IsSystemReversed" boolean NOT NULL DEFAULT false, "Icon" text, "IsBegin" boolean NOT NULL DEFAULT false, "IsEnd" boolean NOT NULL DEFAULT false);
CREATE TABLE dbo."OrderTemplate" ("TemplateNo" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "Template" text, "CreateDate" timestamp NOT NULL DEFAULT localtimestamp, "Creator" text);
CREATE TABLE dbo."OrderUser" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "OrderNo" text, "WorkFlowStepNo" integer NOT NULL DEFAULT 0, "UserId" integer NOT NULL DEFAULT 0, "UserName" text, "IsMain" boolean NOT NULL DEFAULT false, "IsCooperator" boolean NOT NULL DEFAULT false, "CtInvolved" boolean NOT NULL DEFAULT false, "CtBase" numeric(18,4), "CtRatio" numeric(18,4), "CtAmount" numeric(18,4), "CtStepRatio" numeric(18,4));
CREATE TABLE dbo."PaymentType" ("PaymentTypeNo" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "TypeName" text, "IsSystemReversed" integer NOT NULL DEFAULT 0);
CREATE TABLE dbo."Permission" ("PermissionNo" text NOT NULL PRIMARY KEY, "RoleGroupNo" text, "PermissionName" text, "IsDefault" integer NOT NULL DEFAULT 0);
CREATE TABLE dbo."PriceUnit" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "Name" text, "PriceType" integer NOT NULL DEFAULT 0, "UseCount" integer NOT NULL DEFAULT 0, "Creator" text);
CREATE TABLE dbo."Quotations" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "QuotationName" text, "CustomerNo" integer, "CustomerName" text, "ContactNo" integer, "Contact" text, "QuotationDate" timestamp NOT NULL DEFAULT localtimestamp, "Amount" numeric(18,4) NOT NULL DEFAULT 0, "Memo" text, "TemplateNo" integer, "Discount" numeric(18,4), "MarketAmount" numeric(18,4) NOT NULL DEFAULT 0, "CreatorId" integer NOT NULL DEFAULT 0, "Creator" text, "CreatedTime" timestamp NOT NULL DEFAULT localtimestamp, "FeeDesign" numeric(18,4), "FeeDelivery" numeric(18,4), "FeeInstallation" numeric(18,4), "FeeTax" numeric(18,4), "FeeOther" numeric(18,4), "EditModel" integer NOT NULL DEFAULT 0, "WidthUnit" text, "TaxRatio" numeric(18,4), "TaxType" integer, "TaxAmount" numeric(18,4));
CREATE TABLE dbo."QuotationDetail" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "QuotationId" integer NOT NULL DEFAULT 0, "Detail" text, "DetailText" text, "Category" text, "CategoryName" text, "ReportCategory" text, "Number" numeric(18,4) NOT NULL DEFAULT 0, "Price" numeric(18,4) NOT NULL DEFAULT 0, "Amount" numeric(18,4) NOT NULL DEFAULT 0, "Memo" text, "QuotationName" text, "PriceUnitId" integer, "MaterialId" integer, "MaterialCostPrice" numeric(18,4), "MaterialName" text, "StockNumber" numeric(18,4), "Technic" text, "TechnicText" text, "IsReportPrint" integer NOT NULL DEFAULT 0);
CREATE TABLE dbo."QuotationLog" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "QuotationId" integer NOT NULL DEFAULT 0, "UserName" text, "Operation" text, "LogDate" timestamp NOT NULL DEFAULT localtimestamp);
CREATE TABLE dbo."RoleGroup" ("RoleGroupNo" text NOT NULL PRIMARY KEY, "RoleGroupName" text);
CREATE TABLE dbo."Stock" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "MaterialId" integer NOT NULL DEFAULT 0, "Number" numeric(18,4) NOT NULL DEFAULT 0, "InStockTime" timestamp NOT NULL DEFAULT localtimestamp);
CREATE TABLE dbo."StockIn" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "SN" text, "SupplierId" integer NOT NULL DEFAULT 0, "Type" integer NOT NULL DEFAULT 0, "Status" integer NOT NULL DEFAULT 0, "PaymentStatus" smallint NOT NULL DEFAULT 0, "Memo" text, "Operator" text, "StockInTime" timestamp NOT NULL DEFAULT localtimestamp, "Amount" numeric(18,4) NOT NULL DEFAULT 0, "MarketAmount" numeric(18,4) NOT NULL DEFAULT 0, "Discount" numeric(18,4), "Paid" numeric(18,4), "Creator" text, "CreateTime" timestamp NOT NULL DEFAULT localtimestamp);
CREATE TABLE dbo."StockInDetail" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "StockInId" integer NOT NULL DEFAULT 0, "MaterialId" integer NOT NULL DEFAULT 0, "Price" numeric(18,4) NOT NULL DEFAULT 0, "Number" numeric(18,4) NOT NULL DEFAULT 0, "Amount" numeric(18,4) NOT NULL DEFAULT 0, "Memo" text);
CREATE TABLE dbo."StockInLog" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "StockInId" integer NOT NULL DEFAULT 0, "LogMessage" text, "Operator" text, "LogTime" timestamp NOT NULL DEFAULT localtimestamp);
CREATE TABLE dbo."StockInPayment" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "StockInId" integer NOT NULL DEFAULT 0, "Amount" numeric(18,4) NOT NULL DEFAULT 0, "PaymentType" text, "Memo" text, "Creator" text, "CreateTime" timestamp NOT NULL DEFAULT localtimestamp);
CREATE TABLE dbo."StockOut" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "SN" text, "Type" integer NOT NULL DEFAULT 0, "Status" integer NOT NULL DEFAULT 0, "Memo" text, "Operator" text, "StockOutTime" timestamp NOT NULL DEFAULT localtimestamp, "Creator" text, "CreateTime" timestamp NOT NULL DEFAULT localtimestamp);
CREATE TABLE dbo."StockOutDetail" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "StockOutId" integer NOT NULL DEFAULT 0, "MaterialId" integer NOT NULL DEFAULT 0, "Number" numeric(18,4) NOT NULL DEFAULT 0, "Memo" text);
CREATE TABLE dbo."StockOutLog" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "StockOutId" integer NOT NULL DEFAULT 0, "LogMessage" text, "Operator" text, "LogTime" timestamp NOT NULL DEFAULT localtimestamp);
CREATE TABLE dbo."Supplier" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "Name" text, "Contact" text, "Phone" text, "Mobile" text, "Email" text, "Other" text, "Memo" text, "IsActive" boolean NOT NULL DEFAULT false, "IsSystemReserved" boolean NOT NULL DEFAULT false, "Bank" text, "BankAccount" text, "BankAccountName" text, "Creator" text, "CreateTime" timestamp NOT NULL DEFAULT localtimestamp);
CREATE TABLE dbo."SystemSetting" ("SettingName" text COLLATE dbo.ci, "SettingValue1" text, "SettingValue2" text, "SettingValue3" text, "SettingValue4" text, "SettingValue5" text, "SettingValue6" text, "SettingValue7" text, "SettingValue8" text, "SettingValue9" text, "SettingValue10" text, "Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY);
CREATE TABLE dbo."Technic" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "Name" text, "Memo" text);
CREATE TABLE dbo."ToDo" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "Title" text, "Memo" text, "UserId" integer NOT NULL DEFAULT 0, "Status" integer NOT NULL DEFAULT 0, "ExecuteDate" timestamp NOT NULL DEFAULT localtimestamp, "CreateTime" timestamp NOT NULL DEFAULT localtimestamp);
CREATE TABLE dbo."User" ("LoginId" text, "UserName" text, "Password" text, "IsActive" boolean NOT NULL DEFAULT false, "IsAdmin" boolean NOT NULL DEFAULT false, "Permissions" text, "LastLoginTime" timestamp, "AutoGenerateUserId" boolean NOT NULL DEFAULT false, "AutoLoginGUID" text, "AutoLoginLastDate" timestamp, "Token" text, "UserId" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "EmployeeId" integer NOT NULL DEFAULT 0, "GUID" text);
CREATE TABLE dbo."WorkFlow" ("WorkFlowNo" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "WorkFlowName" text, "WorkFlowDescription" text, "IsActive" boolean NOT NULL DEFAULT false);
CREATE TABLE dbo."WorkFlowStep" ("WorkFlowStepNo" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "WorkFlowStepName" text, "WorkFlowNo" integer NOT NULL DEFAULT 0, "CanMarkComplete" boolean NOT NULL DEFAULT false, "FollowupSteps" text, "StatusNo" integer NOT NULL DEFAULT 0, "DepartmentNos" text, "UserIds" text, "SN" text, "IsSystemReserved" boolean NOT NULL DEFAULT false, "IsBeginPoint" boolean NOT NULL DEFAULT false, "IsEndPoint" boolean NOT NULL DEFAULT false, "CtPercent" numeric(18,4), "CtInvolved" boolean);
CREATE TABLE dbo."JobMessageHistory" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "JobNo" text);
CREATE TABLE dbo."JobMessages" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "JobNo" text);
CREATE TABLE dbo."JobMaterial" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "JobNo" text);
CREATE TABLE dbo."JobProgress" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "JobNo" text);
CREATE TABLE dbo."JobSlip" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "JobNo" text);
CREATE TABLE dbo."JobFile" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "JobNo" text);
CREATE TABLE dbo."ProduceFileTable" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "JobNo" text);
CREATE TABLE dbo."JobWorkDaySummary" ("Id" integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, "JobNo" text);
ALTER TABLE dbo."OrderDetail" ADD FOREIGN KEY ("OrderNo") REFERENCES dbo."Order" ON DELETE CASCADE DEFERRABLE INITIALLY DEFERRED;
ALTER TABLE dbo."OrderAttachment" ADD FOREIGN KEY ("OrderNo") REFERENCES dbo."Order" ON DELETE CASCADE DEFERRABLE INITIALLY DEFERRED;
ALTER TABLE dbo."OrderCost" ADD FOREIGN KEY ("OrderNo") REFERENCES dbo."Order" ON DELETE CASCADE DEFERRABLE INITIALLY DEFERRED;
ALTER TABLE dbo."OrderFlow" ADD FOREIGN KEY ("OrderNo") REFERENCES dbo."Order" ON DELETE CASCADE DEFERRABLE INITIALLY DEFERRED;
ALTER TABLE dbo."OrderMemo" ADD FOREIGN KEY ("OrderNo") REFERENCES dbo."Order" ON DELETE CASCADE DEFERRABLE INITIALLY DEFERRED;
ALTER TABLE dbo."OrderPayment" ADD FOREIGN KEY ("OrderNo") REFERENCES dbo."Order" ON DELETE CASCADE DEFERRABLE INITIALLY DEFERRED;
ALTER TABLE dbo."OrderUser" ADD FOREIGN KEY ("OrderNo") REFERENCES dbo."Order" ON DELETE CASCADE DEFERRABLE INITIALLY DEFERRED;
ALTER TABLE dbo."OrderFactoryOrder" ADD FOREIGN KEY ("OrderNo") REFERENCES dbo."Order" ON DELETE CASCADE DEFERRABLE INITIALLY DEFERRED;
ALTER TABLE dbo."OrderFactoryOrder" ADD FOREIGN KEY ("FactoryOrderNo") REFERENCES dbo."FactoryOrder" ON DELETE CASCADE DEFERRABLE INITIALLY DEFERRED;
ALTER TABLE dbo."FactoryOrderDetail" ADD FOREIGN KEY ("FactoryOrderNo") REFERENCES dbo."FactoryOrder" ON DELETE CASCADE DEFERRABLE INITIALLY DEFERRED;
ALTER TABLE dbo."FactoryOrderAttachment" ADD FOREIGN KEY ("FactoryOrderNo") REFERENCES dbo."FactoryOrder" ON DELETE CASCADE DEFERRABLE INITIALLY DEFERRED;
ALTER TABLE dbo."FactoryOrderPayment" ADD FOREIGN KEY ("FactoryOrderNo") REFERENCES dbo."FactoryOrder" ON DELETE CASCADE DEFERRABLE INITIALLY DEFERRED;
ALTER TABLE dbo."QuotationDetail" ADD FOREIGN KEY ("QuotationId") REFERENCES dbo."Quotations" ON DELETE CASCADE DEFERRABLE INITIALLY DEFERRED;
ALTER TABLE dbo."StockInDetail" ADD FOREIGN KEY ("StockInId") REFERENCES dbo."StockIn" ON DELETE CASCADE DEFERRABLE INITIALLY DEFERRED;
ALTER TABLE dbo."StockInPayment" ADD FOREIGN KEY ("StockInId") REFERENCES dbo."StockIn" ON DELETE CASCADE DEFERRABLE INITIALLY DEFERRED;
ALTER TABLE dbo."StockOutDetail" ADD FOREIGN KEY ("StockOutId") REFERENCES dbo."StockOut" ON DELETE CASCADE DEFERRABLE INITIALLY DEFERRED;
ALTER TABLE dbo."EmployeeSalaryAllowance" ADD FOREIGN KEY ("EmployeeSalaryId") REFERENCES dbo."EmployeeSalary" ON DELETE CASCADE DEFERRABLE INITIALLY DEFERRED;
ALTER TABLE dbo."EmployeeSalaryDeduct" ADD FOREIGN KEY ("EmployeeSalaryId") REFERENCES dbo."EmployeeSalary" ON DELETE CASCADE DEFERRABLE INITIALLY DEFERRED;
ALTER TABLE dbo."EmployeeSalaryInsurance" ADD FOREIGN KEY ("EmployeeSalaryId") REFERENCES dbo."EmployeeSalary" ON DELETE CASCADE DEFERRABLE INITIALLY DEFERRED;
ALTER TABLE dbo."WorkFlowStep" ADD FOREIGN KEY ("WorkFlowNo") REFERENCES dbo."WorkFlow" ON DELETE CASCADE DEFERRABLE INITIALLY DEFERRED;
ALTER TABLE dbo."CustomerMaterial" ADD FOREIGN KEY ("CustomerNo") REFERENCES dbo."Customer" ON DELETE CASCADE DEFERRABLE INITIALLY DEFERRED;
ALTER TABLE dbo."CustomerMaterial" ADD FOREIGN KEY ("MaterialId") REFERENCES dbo."Material" ON DELETE CASCADE DEFERRABLE INITIALLY DEFERRED;
ALTER TABLE dbo."FactoryMaterial" ADD FOREIGN KEY ("FactoryNo") REFERENCES dbo."Factory" ON DELETE CASCADE DEFERRABLE INITIALLY DEFERRED;
ALTER TABLE dbo."FactoryMaterial" ADD FOREIGN KEY ("MaterialId") REFERENCES dbo."Material" ON DELETE CASCADE DEFERRABLE INITIALLY DEFERRED;
CREATE FUNCTION dbo.split_list(s text, sep text DEFAULT ',') RETURNS SETOF text LANGUAGE sql IMMUTABLE AS $$
  SELECT DISTINCT btrim(x) FROM unnest(string_to_array($1, coalesce(nullif($2, ''), ','))) x WHERE btrim(x) <> '' $$;
-- QueryCustomerPrices: every active customer x active order material (filtered by customer and/or material) with the customer's own price and how far it is above the material's
CREATE FUNCTION dbo."QueryCustomerPrices"(customer_no text, material_id integer)
RETURNS TABLE ("CustomerNo" integer, "CustomerName" text, "MaterialId" integer, "MaterialName" text, "SailPrice" numeric, "UnitName" text, "IsOverPrice" boolean, "OverPriceValue" numeric)
LANGUAGE sql STABLE AS $$
  SELECT c."CustomerNo", c."CustomerShortName", m."Id", m."Name", cm."SailPrice", u."Name", coalesce(cm."SailPrice" > m."SailPrice", false), cm."SailPrice" - m."SailPrice"
  FROM dbo."Customer" c CROSS JOIN dbo."Material" m
  LEFT JOIN LATERAL (SELECT x."SailPrice" FROM dbo."CustomerMaterial" x WHERE x."CustomerNo" = c."CustomerNo" AND x."MaterialId" = m."Id" ORDER BY x."Id" DESC LIMIT 1) cm ON true
  LEFT JOIN dbo."PriceUnit" u ON u."Id" = m."PriceUnitId"
  WHERE c."IsActive" AND m."IsActive" AND m."ForOrder" AND (nullif($1, '') IS NULL OR c."CustomerNo"::text = btrim($1)) AND ($2 IS NULL OR m."Id" = $2)
  ORDER BY m."Id", c."SearchKey", c."CustomerNo" $$;
-- QueryFactoryPrices: every active factory x active order material (filtered by factory and/or material) with the factory's own price and the two sort positions
CREATE FUNCTION dbo."QueryFactoryPrices"(factory_no text, material_id integer)
RETURNS TABLE ("FactoryNo" integer, "FactoryName" text, "MaterialId" integer, "MaterialName" text, "SailPrice" numeric, "UnitName" text, "MaterialSort" integer, "FactorySort" integer)
LANGUAGE sql STABLE AS $$
  SELECT f."FactoryNo", f."FactoryName", m."Id", m."Name", fm."SailPrice", u."Name",
    (row_number() OVER (PARTITION BY m."Id" ORDER BY f."SearchKey", f."FactoryNo"))::integer, (row_number() OVER (PARTITION BY f."FactoryNo" ORDER BY m."CategoryId", m."Id"))::integer
  FROM dbo."Factory" f CROSS JOIN dbo."Material" m
  LEFT JOIN LATERAL (SELECT x."SailPrice" FROM dbo."FactoryMaterial" x WHERE x."FactoryNo" = f."FactoryNo" AND x."MaterialId" = m."Id" ORDER BY x."Id" DESC LIMIT 1) fm ON true
  LEFT JOIN dbo."PriceUnit" u ON u."Id" = m."PriceUnitId"
  WHERE f."IsActive" AND m."IsActive" AND m."ForOrder" AND (nullif($1, '') IS NULL OR f."FactoryNo"::text = btrim($1)) AND ($2 IS NULL OR m."Id" = $2)
  ORDER BY m."Id", f."SearchKey", f."FactoryNo" $$;
-- SetCustomerPrice: sets (or with a NULL price removes) one customer's price of one material
CREATE FUNCTION dbo."SetCustomerPrice"(customer_no text, material_id integer, sail_price numeric) RETURNS void LANGUAGE plpgsql AS $$
BEGIN
  DELETE FROM dbo."CustomerMaterial" x WHERE x."CustomerNo"::text = btrim($1) AND x."MaterialId" = $2;
  IF $3 IS NOT NULL THEN
    INSERT INTO dbo."CustomerMaterial" ("CustomerNo", "MaterialId", "SailPrice") SELECT c."CustomerNo", $2, $3 FROM dbo."Customer" c WHERE c."CustomerNo"::text = btrim($1);
  END IF;
END $$;
-- CopyCustomerPrice: replaces the destination customer's prices with the source customer's
CREATE FUNCTION dbo."CopyCustomerPrice"(source_customer_no text, destination_customer_no text) RETURNS void LANGUAGE plpgsql AS $$
BEGIN
  IF btrim($1) = btrim($2) OR NOT EXISTS (SELECT 1 FROM dbo."Customer" c WHERE c."CustomerNo"::text = btrim($2)) THEN RETURN; END IF;
  DELETE FROM dbo."CustomerMaterial" x WHERE x."CustomerNo"::text = btrim($2);
  INSERT INTO dbo."CustomerMaterial" ("CustomerNo", "MaterialId", "SailPrice")
    SELECT btrim($2)::integer, x."MaterialId", x."SailPrice" FROM dbo."CustomerMaterial" x WHERE x."CustomerNo"::text = btrim($1);
END $$;
-- SetFactoryPrice: sets (or with a NULL price removes) one factory's price of one material
CREATE FUNCTION dbo."SetFactoryPrice"(factory_no text, material_id integer, sail_price numeric) RETURNS void LANGUAGE plpgsql AS $$
BEGIN
  DELETE FROM dbo."FactoryMaterial" x WHERE x."FactoryNo"::text = btrim($1) AND x."MaterialId" = $2;
  IF $3 IS NOT NULL THEN
    INSERT INTO dbo."FactoryMaterial" ("FactoryNo", "MaterialId", "SailPrice") SELECT f."FactoryNo", $2, $3 FROM dbo."Factory" f WHERE f."FactoryNo"::text = btrim($1);
  END IF;
END $$;
-- CopyFactoryPrice: replaces the destination factory's prices with the source factory's
CREATE FUNCTION dbo."CopyFactoryPrice"(source_factory_no text, destination_factory_no text) RETURNS void LANGUAGE plpgsql AS $$
BEGIN
  IF btrim($1) = btrim($2) OR NOT EXISTS (SELECT 1 FROM dbo."Factory" f WHERE f."FactoryNo"::text = btrim($2)) THEN RETURN; END IF;
  DELETE FROM dbo."FactoryMaterial" x WHERE x."FactoryNo"::text = btrim($2);
  INSERT INTO dbo."FactoryMaterial" ("FactoryNo", "MaterialId", "SailPrice")
    SELECT btrim($2)::integer, x."MaterialId", x."SailPrice" FROM dbo."FactoryMaterial" x WHERE x."FactoryNo"::text = btrim($1);
END $$;
-- QueryOrderCost: active orders dated BeginDate..EndDate (whole days), optionally matching Key, with their cost row
CREATE FUNCTION dbo."QueryOrderCost"(begin_date timestamp, end_date timestamp, key text)
RETURNS TABLE ("CustomerName" text, "Creator" text, "TransactionDate" timestamp, "Amount" numeric, "FeeCommission" numeric, "FeeCommunication" numeric,
  "FeeDesign" numeric, "FeeFactory" numeric, "FeeInstallation" numeric, "FeeMaterial" numeric, "FeeOther" numeric, "FeeProcessing" numeric, "FeeTax" numeric,
  "TotalFee" numeric, "Memo" text, "CostId" integer, "OrderNo" text, "OrderName" text)
LANGUAGE sql STABLE AS $$
  SELECT cu."CustomerShortName", o."Creator", o."TransactionDate", o."Amount", c."FeeCommission", c."FeeCommunication", c."FeeDesign", c."FeeFactory",
    c."FeeInstallation", c."FeeMaterial", c."FeeOther", c."FeeProcessing", c."FeeTax", c."TotalFee", c."Memo", c."Id", o."OrderNo", o."OrderName"
  FROM dbo."Order" o LEFT JOIN dbo."Customer" cu ON cu."CustomerNo" = o."CustomerNo"
  LEFT JOIN LATERAL (SELECT * FROM dbo."OrderCost" x WHERE x."OrderNo" = o."OrderNo" ORDER BY x."Id" LIMIT 1) c ON true
  WHERE o."IsActive" AND ($1 IS NULL OR o."TransactionDate" >= $1::date) AND ($2 IS NULL OR o."TransactionDate" < $2::date + 1)
    AND (nullif(btrim($3), '') IS NULL OR concat_ws(' ', o."OrderNo", o."OrderName", cu."CustomerShortName", cu."CustomerFullName", o."Creator") ILIKE '%' || btrim($3) || '%')
  ORDER BY o."TransactionDate" DESC, o."OrderNo" DESC $$;
-- QueryOrderCostReport: five summary rows named 'TotalNumber' (count, amount, cost, profit, profit %), then one row per fee type (ItemType 1-9)
CREATE FUNCTION dbo."QueryOrderCostReport"(begin_date timestamp, end_date timestamp)
RETURNS TABLE ("ItemName" text, "ItemValue" numeric, "ItemPercent" numeric, "ItemType" integer) LANGUAGE sql STABLE AS $$
  WITH o AS (SELECT o."Amount", c.* FROM dbo."Order" o LEFT JOIN LATERAL (SELECT * FROM dbo."OrderCost" x WHERE x."OrderNo" = o."OrderNo" ORDER BY x."Id" LIMIT 1) c ON true
             WHERE o."IsActive" AND o."TransactionDate" >= $1::date AND o."TransactionDate" < $2::date + 1),
  t AS (SELECT count(*)::numeric n, coalesce(sum("Amount"), 0) a, coalesce(sum("TotalFee"), 0) f FROM o),
  fees AS (SELECT k, name, v FROM (SELECT sum("FeeDesign") f1, sum("FeeMaterial") f2, sum("FeeProcessing") f3, sum("FeeFactory") f4, sum("FeeCommission") f5,
             sum("FeeCommunication") f6, sum("FeeInstallation") f7, sum("FeeTax") f8, sum("FeeOther") f9 FROM o) s,
           LATERAL (VALUES (1, '設計費', f1), (2, '品牌費用', f2), (3, '加工', f3), (4, '出廠成本', f4), (5, '傭金', f5), (6, '交際費', f6), (7, '安裝費', f7), (8, '稅金及其它費用', f8), (9, '其它', f9)) v(k, name, v))
  SELECT x."ItemName", x."ItemValue", x."ItemPercent", x."ItemType" FROM (
    SELECT 'TotalNumber', n, NULL::numeric, 0, 1 FROM t UNION ALL SELECT 'TotalNumber', a, NULL, 0, 2 FROM t UNION ALL SELECT 'TotalNumber', f, NULL, 0, 3 FROM t
    UNION ALL SELECT 'TotalNumber', a - f, NULL, 0, 4 FROM t UNION ALL SELECT 'TotalNumber', CASE WHEN a <> 0 THEN round((a - f) * 100 / a, 2) END, NULL, 0, 5 FROM t
    UNION ALL SELECT name, coalesce(v, 0), CASE WHEN t.f <> 0 THEN round(coalesce(v, 0) * 100 / t.f, 2) END, k, 5 + k FROM fees, t) x("ItemName", "ItemValue", "ItemPercent", "ItemType", s)
  ORDER BY x.s $$;
-- UpdateOrderCost: sets fee Type (1 design, 2 material, 3 processing, 4 factory, 5 commission, 6 communication, 7 installation, 8 tax, 9 other; other types: memo only) of an order, recomputes TotalFee; ResultFee = TotalFee * 100
CREATE FUNCTION dbo."UpdateOrderCost"(order_no text, cost numeric, memo text, type integer, OUT "ResultFee" numeric) LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  IF NOT EXISTS (SELECT 1 FROM dbo."Order" o WHERE o."OrderNo" = $1) THEN RETURN; END IF;
  IF NOT EXISTS (SELECT 1 FROM dbo."OrderCost" c WHERE c."OrderNo" = $1) THEN INSERT INTO dbo."OrderCost" ("OrderNo") VALUES ($1); END IF;
  UPDATE dbo."OrderCost" c SET
    "FeeDesign" = CASE WHEN $4 = 1 THEN $2 ELSE c."FeeDesign" END, "FeeMaterial" = CASE WHEN $4 = 2 THEN $2 ELSE c."FeeMaterial" END,
    "FeeProcessing" = CASE WHEN $4 = 3 THEN $2 ELSE c."FeeProcessing" END, "FeeFactory" = CASE WHEN $4 = 4 THEN $2 ELSE c."FeeFactory" END,
    "FeeCommission" = CASE WHEN $4 = 5 THEN $2 ELSE c."FeeCommission" END, "FeeCommunication" = CASE WHEN $4 = 6 THEN $2 ELSE c."FeeCommunication" END,
    "FeeInstallation" = CASE WHEN $4 = 7 THEN $2 ELSE c."FeeInstallation" END, "FeeTax" = CASE WHEN $4 = 8 THEN $2 ELSE c."FeeTax" END,
    "FeeOther" = CASE WHEN $4 = 9 THEN $2 ELSE c."FeeOther" END, "Memo" = CASE WHEN $4 BETWEEN 1 AND 9 THEN coalesce($3, c."Memo") ELSE $3 END
  WHERE c."OrderNo" = $1;
  UPDATE dbo."OrderCost" c SET "TotalFee" = coalesce(c."FeeDesign", 0) + coalesce(c."FeeMaterial", 0) + coalesce(c."FeeProcessing", 0) + coalesce(c."FeeFactory", 0)
    + coalesce(c."FeeCommission", 0) + coalesce(c."FeeCommunication", 0) + coalesce(c."FeeInstallation", 0) + coalesce(c."FeeTax", 0) + coalesce(c."FeeOther", 0)
  WHERE c."OrderNo" = $1;
  SELECT round(c."TotalFee" * 100) INTO "ResultFee" FROM dbo."OrderCost" c WHERE c."OrderNo" = $1 ORDER BY c."Id" LIMIT 1;
END $$;
-- AutoGetOrderCostFee: takes fee Type from the order's own data (1 FeeDesign, 2 detail material cost, 4 linked factory orders, 5 commission, 7 FeeInstallation, 8 tax, 9 other + delivery), stores it like UpdateOrderCost; NULLs when there is nothing to take
CREATE FUNCTION dbo."AutoGetOrderCostFee"(order_no text, type integer, OUT "ResultCost" numeric, OUT "ResultFee" numeric, OUT "ResultUserName" text) LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE o dbo."Order"; v numeric;
BEGIN
  SELECT * INTO o FROM dbo."Order" x WHERE x."OrderNo" = $1;
  IF NOT FOUND THEN RETURN; END IF;
  v := CASE $2 WHEN 1 THEN o."FeeDesign" WHEN 7 THEN o."FeeInstallation" WHEN 8 THEN coalesce(o."TaxAmount", o."FeeTax")
    WHEN 9 THEN CASE WHEN o."FeeOther" IS NOT NULL OR o."FeeDelivery" IS NOT NULL THEN coalesce(o."FeeOther", 0) + coalesce(o."FeeDelivery", 0) END
    WHEN 2 THEN (SELECT sum(d."Number" * coalesce(d."MaterialCostPrice", m."CostPrice", 0)) FROM dbo."OrderDetail" d LEFT JOIN dbo."Material" m ON m."Id" = d."MaterialId" WHERE d."OrderNo" = $1 AND d."MaterialId" IS NOT NULL)
    WHEN 4 THEN (SELECT sum(f."Amount") FROM dbo."OrderFactoryOrder" x JOIN dbo."FactoryOrder" f ON f."FactoryOrderNo" = x."FactoryOrderNo" WHERE x."OrderNo" = $1 AND NOT f."IsDeleted")
    WHEN 5 THEN coalesce((SELECT sum(u."CtAmount") FROM dbo."OrderUser" u WHERE u."OrderNo" = $1 AND u."CtInvolved"), o."CtAmount") END;
  IF v IS NULL THEN RETURN; END IF;
  IF $2 = 5 THEN SELECT string_agg(DISTINCT u."UserName", ',') INTO "ResultUserName" FROM dbo."OrderUser" u WHERE u."OrderNo" = $1 AND u."CtInvolved" AND u."CtAmount" IS NOT NULL; END IF;
  "ResultCost" := round(v * 100);
  SELECT r."ResultFee" INTO "ResultFee" FROM dbo."UpdateOrderCost"($1, v, NULL, $2) r;
END $$;
-- AddOrderBatchPayment: one payment spread over the listed orders (oldest first), each order's Paid/PaymentStatus set as BaseBll.SetOrderPaymentStatus does.
-- ErrorCode 0 ok, 1 amount above the orders' outstanding total, 2 refund above the paid total, 3 customer balance too low (system-reserved type), 4 unknown payment type
CREATE FUNCTION dbo."AddOrderBatchPayment"(order_nos text, payment_amount numeric, payment_type text, payment_memo text, creator text, OUT "ErrorCode" integer) LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE pt dbo."PaymentType"; o record; rest numeric := round(coalesce($2, 0), 2); pay numeric; nos text[] := ARRAY(SELECT dbo.split_list($1));
BEGIN
  "ErrorCode" := 0;
  SELECT * INTO pt FROM dbo."PaymentType" x WHERE x."TypeName" = $3 ORDER BY x."PaymentTypeNo" LIMIT 1;
  IF NOT FOUND THEN "ErrorCode" := 4; RETURN; END IF;
  IF rest > (SELECT coalesce(sum(x."Amount" - coalesce(x."Paid", 0)), 0) FROM dbo."Order" x WHERE x."OrderNo" = ANY (nos)) THEN "ErrorCode" := 1; RETURN; END IF;
  IF rest + (SELECT coalesce(sum(coalesce(x."Paid", 0)), 0) FROM dbo."Order" x WHERE x."OrderNo" = ANY (nos)) < 0 THEN "ErrorCode" := 2; RETURN; END IF;
  BEGIN
    FOR o IN SELECT * FROM dbo."Order" x WHERE x."OrderNo" = ANY (nos) ORDER BY x."TransactionDate", x."OrderNo" LOOP
      EXIT WHEN rest = 0;
      pay := CASE WHEN rest > 0 THEN least(rest, o."Amount" - coalesce(o."Paid", 0)) ELSE greatest(rest, -coalesce(o."Paid", 0)) END;
      CONTINUE WHEN pay = 0 OR sign(pay) <> sign(rest);
      INSERT INTO dbo."OrderPayment" ("OrderNo", "Amount", "PaymentType", "Creator", "CreateTime", "Memo") VALUES (o."OrderNo", pay, pt."TypeName", $5, localtimestamp, $4);
      UPDATE dbo."Order" x SET "Paid" = round(coalesce(x."Paid", 0) + pay, 2),
        "PaymentStatus" = CASE WHEN round(coalesce(x."Paid", 0) + pay, 2) = 0 AND x."Amount" > 0 THEN '1' WHEN round(coalesce(x."Paid", 0) + pay, 2) = x."Amount" THEN '3'
          WHEN round(coalesce(x."Paid", 0) + pay, 2) < x."Amount" THEN '2' ELSE x."PaymentStatus" END
      WHERE x."OrderNo" = o."OrderNo";
      IF pt."IsSystemReversed" = 1 THEN
        UPDATE dbo."Customer" c SET "Balance" = c."Balance" - pay WHERE c."CustomerNo" = o."CustomerNo";
        IF (SELECT c."Balance" FROM dbo."Customer" c WHERE c."CustomerNo" = o."CustomerNo") < 0 THEN RAISE EXCEPTION 'balance' USING ERRCODE = 'P0003'; END IF;
      END IF;
      rest := rest - pay;
    END LOOP;
  EXCEPTION WHEN SQLSTATE 'P0003' THEN "ErrorCode" := 3;
  END;
END $$;
-- AddStockInBatchPayment: one payment spread over the listed stock-ins (oldest first), Paid/PaymentStatus set as BaseBll.SetStockInPaymentStatus does.
-- result 0 ok, 1 amount above the outstanding total, 2 refund above the paid total, 4 a listed stock-in does not exist
CREATE FUNCTION dbo."AddStockInBatchPayment"(ids text, payment_amount numeric, payment_type text, payment_memo text, creator text, OUT "result" integer) LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE s record; rest numeric := round(coalesce($2, 0), 2); pay numeric; id_list text[] := ARRAY(SELECT dbo.split_list($1));
BEGIN
  "result" := 0;
  IF (SELECT count(*) FROM dbo."StockIn" x WHERE x."Id"::text = ANY (id_list)) < cardinality(id_list) THEN "result" := 4; RETURN; END IF;
  IF rest > (SELECT coalesce(sum(x."Amount" - coalesce(x."Paid", 0)), 0) FROM dbo."StockIn" x WHERE x."Id"::text = ANY (id_list)) THEN "result" := 1; RETURN; END IF;
  IF rest + (SELECT coalesce(sum(coalesce(x."Paid", 0)), 0) FROM dbo."StockIn" x WHERE x."Id"::text = ANY (id_list)) < 0 THEN "result" := 2; RETURN; END IF;
  FOR s IN SELECT * FROM dbo."StockIn" x WHERE x."Id"::text = ANY (id_list) ORDER BY x."StockInTime", x."Id" LOOP
    EXIT WHEN rest = 0;
    pay := CASE WHEN rest > 0 THEN least(rest, s."Amount" - coalesce(s."Paid", 0)) ELSE greatest(rest, -coalesce(s."Paid", 0)) END;
    CONTINUE WHEN pay = 0 OR sign(pay) <> sign(rest);
    INSERT INTO dbo."StockInPayment" ("StockInId", "Amount", "PaymentType", "Memo", "Creator", "CreateTime") VALUES (s."Id", pay, $3, $4, $5, localtimestamp);
    UPDATE dbo."StockIn" x SET "Paid" = round(coalesce(x."Paid", 0) + pay, 2),
      "PaymentStatus" = CASE WHEN round(coalesce(x."Paid", 0) + pay, 2) = 0 THEN CASE WHEN x."Amount" = 0 THEN 3 ELSE 1 END WHEN round(coalesce(x."Paid", 0) + pay, 2) = x."Amount" THEN 3
        WHEN round(coalesce(x."Paid", 0) + pay, 2) < x."Amount" THEN 2 ELSE x."PaymentStatus" END
    WHERE x."Id" = s."Id";
    rest := rest - pay;
  END LOOP;
END $$;
-- BatchProcessOrderPerformance: settles commission of the listed orders as FinanceController.GetAutoPerformance computes it
-- (CompanyConfiguration PerformanceCalculationType 1 = by amount, else by profit; PerformanceCalculationRatio %), marks CtStatus; RESULT 1 ok (the caller's success value), 0 (nothing changed) empty list or an unknown order
CREATE FUNCTION dbo."BatchProcessOrderPerformance"(order_nos text, separator text, OUT "RESULT" integer) LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE t integer; r numeric; o dbo."Order"; amt numeric; nos text[] := ARRAY(SELECT dbo.split_list($1, $2));
BEGIN
  "RESULT" := CASE WHEN cardinality(nos) = 0 OR (SELECT count(*) FROM dbo."Order" x WHERE x."OrderNo" = ANY (nos)) < cardinality(nos) THEN 0 ELSE 1 END;
  IF "RESULT" = 0 THEN RETURN; END IF;
  SELECT coalesce(nullif(btrim(c."SettingValue"), '')::integer, 1) INTO t FROM dbo."CompanyConfiguration" c WHERE c."SettingName" = 'PerformanceCalculationType';
  SELECT coalesce(nullif(replace(btrim(c."SettingValue"), '%', ''), '')::numeric, 0) INTO r FROM dbo."CompanyConfiguration" c WHERE c."SettingName" = 'PerformanceCalculationRatio';
  t := coalesce(t, 1); r := coalesce(r, 0);
  FOR o IN SELECT * FROM dbo."Order" x WHERE x."OrderNo" = ANY (nos) LOOP
    amt := CASE WHEN t = 1 THEN round(o."Amount" * r / 100, 2)
      ELSE round((o."Amount" - (SELECT c."TotalFee" FROM dbo."OrderCost" c WHERE c."OrderNo" = o."OrderNo" ORDER BY c."Id" LIMIT 1)) * r / 100, 2) END;
    UPDATE dbo."Order" x SET "CtType" = t, "CtRatio" = r, "CtAmount" = amt, "CtStatus" = true WHERE x."OrderNo" = o."OrderNo";
    UPDATE dbo."OrderUser" u SET "CtInvolved" = coalesce(s."CtInvolved", false), "CtStepRatio" = s."CtPercent",
      "CtBase" = CASE WHEN s."CtInvolved" AND s."CtPercent" IS NOT NULL THEN round(amt * s."CtPercent" / 100, 2) END, "CtRatio" = NULL, "CtAmount" = NULL
    FROM dbo."WorkFlowStep" s WHERE s."WorkFlowStepNo" = u."WorkFlowStepNo" AND u."OrderNo" = o."OrderNo";
    UPDATE dbo."OrderUser" u SET "CtRatio" = round(100.0 / n.c, 2), "CtAmount" = round(u."CtBase" / n.c, 2)
    FROM (SELECT x."WorkFlowStepNo", count(*) c FROM dbo."OrderUser" x WHERE x."OrderNo" = o."OrderNo" AND x."CtInvolved" GROUP BY 1) n
    WHERE u."OrderNo" = o."OrderNo" AND u."CtInvolved" AND u."WorkFlowStepNo" = n."WorkFlowStepNo";
  END LOOP;
END $$;
-- DataInitial (Setup Step4): company name into the settings and the root department; first employee and its user (LoginId = Mobile, initial password = Mobile, MD5 as MD5Utility), admin with every permission
CREATE FUNCTION dbo."DataInitial"(company_name text, user_name text, mobile text) RETURNS void LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE dep integer; emp integer; login text := coalesce(nullif(btrim($3), ''), 'admin');
BEGIN
  INSERT INTO dbo."CompanyConfiguration" ("SettingName", "SettingValue") VALUES ('CompanyNameOnReport', $1) ON CONFLICT ("SettingName") DO UPDATE SET "SettingValue" = EXCLUDED."SettingValue";
  SELECT d."Id" INTO dep FROM dbo."Department" d WHERE d."IsRoot" ORDER BY d."Id" LIMIT 1;
  IF dep IS NULL THEN
    INSERT INTO dbo."Department" ("DepartmentName", "IsRoot", "IsActive") VALUES ($1, true, true) RETURNING "Id" INTO dep;
  ELSE
    UPDATE dbo."Department" d SET "DepartmentName" = $1 WHERE d."Id" = dep;
  END IF;
  IF EXISTS (SELECT 1 FROM dbo."User" u WHERE u."LoginId" = login) THEN RETURN; END IF;
  INSERT INTO dbo."Employee" ("EmployeeName", "DepartmentId", "Position", "OnboardDate", "EmployeeType", "EmployeeStatus", "Mobile", "Qualifications", "Country",
      "Nationality", "PoliticsStatus", "MaritalStatus", "EmergencyRelation", "Face")
    VALUES ($2, dep, '', localtimestamp::date, 1, 1, $3, 7, 1, 1, 1, 3, 5, '/Upload/Profiles/default_avatar.gif') RETURNING "Id" INTO emp;
  INSERT INTO dbo."EmployeeSalarySetting" ("EmployeeId", "SettingType", "SettingValue")
    SELECT emp, v.t, v.s FROM (VALUES (0, 'False,False,False,False,0,0,0'), (1, '0,0'), (2, '0,0'), (3, '0,0'), (4, '0,0'), (5, '0,0'), (10, '0,0')) v(t, s);
  INSERT INTO dbo."User" ("LoginId", "UserName", "Password", "IsActive", "IsAdmin", "Permissions", "AutoGenerateUserId", "EmployeeId", "GUID")
    VALUES (login, $2, upper(md5(login)), true, true, (SELECT string_agg(p."PermissionNo", ',' ORDER BY p."PermissionNo") FROM dbo."Permission" p), false, emp,
      replace(gen_random_uuid()::text || gen_random_uuid()::text, '-', ''));
END $$;
-- OrderFlow keeps the order's current step (its open flow row, else its last one) and, for the step of a written flow row, one handler row in OrderUser (IsMain, CtInvolved as the step says), moved when the step is handed to another user
CREATE FUNCTION dbo."OrderFlowWritten"() RETURNS trigger LANGUAGE plpgsql AS $$
BEGIN
  UPDATE dbo."Order" o SET "WorkFlowStepNo" = (SELECT f."WorkFlowStepNo" FROM dbo."OrderFlow" f WHERE f."OrderNo" = NEW."OrderNo" ORDER BY f."IsFinished", f."OrderFlowNo" DESC LIMIT 1)
    WHERE o."OrderNo" = NEW."OrderNo";
  DELETE FROM dbo."OrderUser" u WHERE u."OrderNo" = NEW."OrderNo" AND u."WorkFlowStepNo" = NEW."WorkFlowStepNo" AND u."IsMain" AND NOT u."IsCooperator" AND u."UserId" IS DISTINCT FROM NEW."UserId";
  UPDATE dbo."OrderUser" u SET "IsMain" = (u."UserId" IS NOT DISTINCT FROM NEW."UserId") WHERE u."OrderNo" = NEW."OrderNo" AND u."WorkFlowStepNo" = NEW."WorkFlowStepNo";
  IF NEW."UserId" IS NULL THEN RETURN NULL; END IF;
  IF NOT EXISTS (SELECT 1 FROM dbo."OrderUser" u WHERE u."OrderNo" = NEW."OrderNo" AND u."WorkFlowStepNo" = NEW."WorkFlowStepNo" AND u."IsMain") THEN
    INSERT INTO dbo."OrderUser" ("OrderNo", "WorkFlowStepNo", "UserId", "UserName", "IsMain", "CtInvolved")
      SELECT NEW."OrderNo", NEW."WorkFlowStepNo", NEW."UserId", NEW."UserName", true, coalesce(s."CtInvolved", false) FROM dbo."WorkFlowStep" s WHERE s."WorkFlowStepNo" = NEW."WorkFlowStepNo";
  END IF;
  RETURN NULL;
END $$;
CREATE TRIGGER "OrderFlowWritten" AFTER INSERT OR UPDATE ON dbo."OrderFlow" FOR EACH ROW EXECUTE FUNCTION dbo."OrderFlowWritten"();
