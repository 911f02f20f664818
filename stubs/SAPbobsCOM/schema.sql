-- Stand-in for the ERP's DI API (SAPbobsCOM): the company database's standard tables and columns
-- that the add-on's queries and the stand-in's objects use, the functions of the HANA SQL dialect
-- that PostgreSQL lacks, and the first rows a new company has (its administration row, the
-- manager user). Applied by Company.Connect when not yet applied; every statement may run again.
-- Names are quoted as the ERP writes them.

-- Functions of the HANA dialect --------------------------------------------------------------
CREATE OR REPLACE FUNCTION ifnull(a anycompatible, b anycompatible) RETURNS anycompatible LANGUAGE sql IMMUTABLE AS 'SELECT COALESCE(a, b)';
CREATE OR REPLACE FUNCTION nvl(a anycompatible, b anycompatible) RETURNS anycompatible LANGUAGE sql IMMUTABLE AS 'SELECT COALESCE(a, b)';
CREATE OR REPLACE FUNCTION to_nvarchar(a anyelement) RETURNS varchar LANGUAGE sql IMMUTABLE AS 'SELECT a::varchar';
CREATE OR REPLACE FUNCTION to_varchar(a anyelement) RETURNS varchar LANGUAGE sql IMMUTABLE AS 'SELECT a::varchar';
CREATE OR REPLACE FUNCTION to_nvarchar(a timestamp, f text) RETURNS varchar LANGUAGE sql IMMUTABLE AS 'SELECT to_char(a, f)';
CREATE OR REPLACE FUNCTION to_varchar(a timestamp, f text) RETURNS varchar LANGUAGE sql IMMUTABLE AS 'SELECT to_char(a, f)';
CREATE OR REPLACE FUNCTION to_integer(a anyelement) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT CAST(CAST(a AS numeric) AS integer)';
CREATE OR REPLACE FUNCTION to_bigint(a anyelement) RETURNS bigint LANGUAGE sql IMMUTABLE AS 'SELECT CAST(CAST(a AS numeric) AS bigint)';
CREATE OR REPLACE FUNCTION to_decimal(a anyelement) RETURNS numeric LANGUAGE sql IMMUTABLE AS 'SELECT CAST(a AS numeric)';
CREATE OR REPLACE FUNCTION to_decimal(a anyelement, p integer, s integer) RETURNS numeric LANGUAGE sql IMMUTABLE AS 'SELECT round(CAST(a AS numeric), s)';
CREATE OR REPLACE FUNCTION to_double(a anyelement) RETURNS double precision LANGUAGE sql IMMUTABLE AS 'SELECT CAST(a AS double precision)';
CREATE OR REPLACE FUNCTION to_date(a timestamp) RETURNS timestamp LANGUAGE sql IMMUTABLE AS 'SELECT date_trunc(''day'', a)';
CREATE OR REPLACE FUNCTION to_date(a date) RETURNS timestamp LANGUAGE sql IMMUTABLE AS 'SELECT a::timestamp';
CREATE OR REPLACE FUNCTION to_date(a text) RETURNS timestamp LANGUAGE sql IMMUTABLE AS 'SELECT a::date::timestamp';
CREATE OR REPLACE FUNCTION to_timestamp(a timestamp) RETURNS timestamp LANGUAGE sql IMMUTABLE AS 'SELECT a';
CREATE OR REPLACE FUNCTION to_timestamp(a text) RETURNS timestamp LANGUAGE sql IMMUTABLE AS 'SELECT a::timestamp';
CREATE OR REPLACE FUNCTION to_time(a text) RETURNS time LANGUAGE sql IMMUTABLE AS 'SELECT a::time';
CREATE OR REPLACE FUNCTION to_time(a timestamp) RETURNS time LANGUAGE sql IMMUTABLE AS 'SELECT a::time';
CREATE OR REPLACE FUNCTION add_days(a timestamp, n numeric) RETURNS timestamp LANGUAGE sql IMMUTABLE AS 'SELECT a + make_interval(days => n::integer)';
CREATE OR REPLACE FUNCTION add_months(a timestamp, n numeric) RETURNS timestamp LANGUAGE sql IMMUTABLE AS 'SELECT a + make_interval(months => n::integer)';
CREATE OR REPLACE FUNCTION add_years(a timestamp, n numeric) RETURNS timestamp LANGUAGE sql IMMUTABLE AS 'SELECT a + make_interval(years => n::integer)';
CREATE OR REPLACE FUNCTION add_seconds(a timestamp, n numeric) RETURNS timestamp LANGUAGE sql IMMUTABLE AS 'SELECT a + make_interval(secs => n::double precision)';
CREATE OR REPLACE FUNCTION days_between(a timestamp, b timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT (b::date - a::date)';
CREATE OR REPLACE FUNCTION seconds_between(a timestamp, b timestamp) RETURNS bigint LANGUAGE sql IMMUTABLE AS 'SELECT CAST(extract(epoch FROM b - a) AS bigint)';
CREATE OR REPLACE FUNCTION locate(s text, p text) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT strpos(s, p)';
CREATE OR REPLACE FUNCTION dayofmonth(a timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT extract(day FROM a)::integer';
CREATE OR REPLACE FUNCTION year(a timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT extract(year FROM a)::integer';
CREATE OR REPLACE FUNCTION month(a timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT extract(month FROM a)::integer';
CREATE OR REPLACE FUNCTION hour(a timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT extract(hour FROM a)::integer';
CREATE OR REPLACE FUNCTION minute(a timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT extract(minute FROM a)::integer';
CREATE OR REPLACE FUNCTION weekday(a timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT (extract(isodow FROM a)::integer - 1)';
CREATE OR REPLACE FUNCTION current_utctimestamp() RETURNS timestamp LANGUAGE sql STABLE AS 'SELECT (now() AT TIME ZONE ''UTC'')';
CREATE OR REPLACE FUNCTION ucase(a text) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT upper(a)';
CREATE OR REPLACE FUNCTION lcase(a text) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT lower(a)';

-- HANA's catalogue view of the tables (SCHEMA_NAME = CURRENT_SCHEMA finds this database's ones)
CREATE OR REPLACE VIEW "TABLES" AS SELECT CAST(table_schema AS varchar(256)) AS "SCHEMA_NAME", CAST(table_name AS varchar(256)) AS "TABLE_NAME"
  FROM information_schema.tables WHERE table_type = 'BASE TABLE';
CREATE OR REPLACE VIEW tables AS SELECT * FROM "TABLES";

-- The landscape's register of installed extensions (what the about screen reads); empty here
CREATE SCHEMA IF NOT EXISTS "SLDDATA";
CREATE TABLE IF NOT EXISTS "SLDDATA".extensions ("NAME" varchar(100) PRIMARY KEY, "Version" varchar(30));
-- The common database's register of installed add-ons (read first by the about screen); empty here
CREATE SCHEMA IF NOT EXISTS "SBOCOMMON";
CREATE TABLE IF NOT EXISTS "SBOCOMMON".sari ("InstName" varchar(254) PRIMARY KEY, "AddOnVer" varchar(30));

-- HANA's one-row table
CREATE TABLE IF NOT EXISTS "DUMMY" ("DUMMY" char(1));
INSERT INTO "DUMMY" SELECT 'X' WHERE NOT EXISTS (SELECT 1 FROM "DUMMY");

-- Company ------------------------------------------------------------------------------------
CREATE TABLE IF NOT EXISTS "CINF" ("Version" integer, "LawsSet" varchar(2));
INSERT INTO "CINF" SELECT 1000190, 'US' WHERE NOT EXISTS (SELECT 1 FROM "CINF");
CREATE TABLE IF NOT EXISTS "OADM" (
  "Code" integer PRIMARY KEY, "CompnyName" varchar(100), "MainCurncy" varchar(3), "SysCurrncy" varchar(3),
  "QtyDec" smallint DEFAULT 2, "PriceDec" smallint DEFAULT 2, "SumDec" smallint DEFAULT 2, "RateDec" smallint DEFAULT 4,
  "PercentDec" smallint DEFAULT 2, "MeasureDec" smallint DEFAULT 2, "DecSep" varchar(1) DEFAULT '.', "ThousSep" varchar(1) DEFAULT ',',
  "DateFormat" varchar(1) DEFAULT '3', "DateSep" varchar(1) DEFAULT '/', "TimeFormat" varchar(1) DEFAULT '0', "SriUniqFld" varchar(1) DEFAULT 'N',
  "DfltWhs" varchar(8), "MltpBrnchs" char(1) DEFAULT 'N', "AutoITW" char(1) DEFAULT 'Y', "EnAutoRsz" char(1) DEFAULT 'N', "InstFixAst" char(1) DEFAULT 'N', "InvntSystm" char(1) DEFAULT 'A', "CompnyAddr" varchar(254), "Country" varchar(3));
INSERT INTO "OADM" ("Code", "CompnyName", "MainCurncy", "SysCurrncy") SELECT 1, current_database(), 'USD', 'USD' WHERE NOT EXISTS (SELECT 1 FROM "OADM");
CREATE TABLE IF NOT EXISTS "OADP" ("PrintId" integer PRIMARY KEY, "AttachPath" varchar(254), "ExcelPath" varchar(254), "WordPath" varchar(254), "BitmapPath" varchar(254));
INSERT INTO "OADP" ("PrintId", "AttachPath", "ExcelPath") SELECT 1, '/tmp/sbo/attachments/', '/tmp/sbo/excel/' WHERE NOT EXISTS (SELECT 1 FROM "OADP");
CREATE TABLE IF NOT EXISTS "OBPL" ("BPLId" integer PRIMARY KEY, "BPLName" varchar(100), "Disabled" char(1) DEFAULT 'N', "MainBPL" char(1) DEFAULT 'N', "DflWhs" varchar(8));
CREATE TABLE IF NOT EXISTS "OCRY" ("Code" varchar(3) PRIMARY KEY, "Name" varchar(100));
CREATE TABLE IF NOT EXISTS "OCRN" ("CurrCode" varchar(3) PRIMARY KEY, "CurrName" varchar(20));
CREATE TABLE IF NOT EXISTS "ORTT" ("RateDate" timestamp NOT NULL, "Currency" varchar(3) NOT NULL, "Rate" numeric(21,6), PRIMARY KEY ("RateDate", "Currency"));
CREATE TABLE IF NOT EXISTS "OHLD" ("HldCode" varchar(20) PRIMARY KEY, "WndFrm" varchar(1), "WndTo" varchar(1), "isCurYear" char(1), "ignrWnd" char(1), "WeekNoRule" char(1));
CREATE TABLE IF NOT EXISTS "HLD1" ("HldCode" varchar(20) NOT NULL, "StrDate" timestamp NOT NULL, "EndDate" timestamp, "Rmrks" varchar(50), PRIMARY KEY ("HldCode", "StrDate"));

-- Users, employees, permissions ----------------------------------------------------------------
CREATE TABLE IF NOT EXISTS "OUSR" ("USERID" integer PRIMARY KEY, "USER_CODE" varchar(25) UNIQUE NOT NULL, "U_NAME" varchar(155), "SUPERUSER" char(1) DEFAULT 'N',
  "E_Mail" varchar(100), "Branch" smallint, "Department" smallint, "Locked" char(1) DEFAULT 'N', "Groups" smallint, "Language" integer DEFAULT 3, "DfltsGroup" varchar(20));
INSERT INTO "OUSR" ("USERID", "USER_CODE", "U_NAME", "SUPERUSER") SELECT 1, 'manager', 'manager', 'Y' WHERE NOT EXISTS (SELECT 1 FROM "OUSR");
CREATE TABLE IF NOT EXISTS "OUPT" ("AbsId" varchar(50) PRIMARY KEY, "Name" varchar(100), "PermId" varchar(50) UNIQUE, "FatherId" varchar(50), "Options" varchar(20), "Levels" integer);
CREATE TABLE IF NOT EXISTS "UPT1" ("PermId" varchar(50) NOT NULL, "LineNum" integer NOT NULL, "FormType" varchar(50), PRIMARY KEY ("PermId", "LineNum"));
CREATE TABLE IF NOT EXISTS "USR3" ("UserLink" integer NOT NULL, "PermId" varchar(50) NOT NULL, "Permission" char(1), PRIMARY KEY ("UserLink", "PermId"));
CREATE TABLE IF NOT EXISTS "OHEM" ("empID" integer PRIMARY KEY, "firstName" varchar(50), "lastName" varchar(50), "middleName" varchar(50), "userId" integer,
  "dept" smallint, "position" integer, "branch" smallint, "Active" char(1) DEFAULT 'Y', "email" varchar(100), "Code" varchar(50));
CREATE TABLE IF NOT EXISTS "OUDP" ("Code" smallint PRIMARY KEY, "Name" varchar(20), "Remarks" varchar(100));
CREATE TABLE IF NOT EXISTS "OUBR" ("Code" smallint PRIMARY KEY, "Name" varchar(20), "Remarks" varchar(100));
CREATE TABLE IF NOT EXISTS "OUDG" ("Code" varchar(20) PRIMARY KEY, "Name" varchar(100), "Warehouse" varchar(8));
CREATE TABLE IF NOT EXISTS "OCLT" ("Code" integer PRIMARY KEY, "Name" varchar(100));
CREATE TABLE IF NOT EXISTS "OCLS" ("Code" integer PRIMARY KEY, "Name" varchar(100), "Type" integer);
CREATE TABLE IF NOT EXISTS "OCLG" ("ClgCode" integer PRIMARY KEY, "CardCode" varchar(15), "Action" char(1), "CntctType" integer, "CntctSbjct" integer, "Details" varchar(100),
  "Notes" text, "Priority" char(1), "Recontact" timestamp, "BeginTime" integer, "endDate" timestamp, "ENDTime" integer, "AttendUser" integer, "Closed" char(1) DEFAULT 'N',
  "DocType" varchar(20), "DocEntry" varchar(11), "UserSign" integer);
CREATE TABLE IF NOT EXISTS "OAT1" ("AgrNo" integer NOT NULL, "AgrLineNum" integer NOT NULL, "ItemCode" varchar(50), "PlanQty" numeric(21,6), "UnitPrice" numeric(21,6),
  "Currency" varchar(3), PRIMARY KEY ("AgrNo", "AgrLineNum"));
CREATE TABLE IF NOT EXISTS "OOAT" ("AbsID" integer PRIMARY KEY, "Number" integer, "Series" integer, "BpCode" varchar(15), "Status" char(1), "StartDate" timestamp, "EndDate" timestamp);

-- Items, warehouses, batches and serials ---------------------------------------------------------
CREATE TABLE IF NOT EXISTS "OITB" ("ItmsGrpCod" integer PRIMARY KEY, "ItmsGrpNam" varchar(100), "Locked" char(1) DEFAULT 'N', "BalInvntAc" varchar(15), "ExpensesAc" varchar(15));
INSERT INTO "OITB" ("ItmsGrpCod", "ItmsGrpNam") SELECT 100, 'Items' WHERE NOT EXISTS (SELECT 1 FROM "OITB");
CREATE TABLE IF NOT EXISTS "OIGW" ("ItmsGrpCod" integer NOT NULL, "WhsCode" varchar(8) NOT NULL, "DftBinAbs" integer, PRIMARY KEY ("ItmsGrpCod", "WhsCode"));
CREATE TABLE IF NOT EXISTS "OITM" (
  "ItemCode" varchar(50) PRIMARY KEY, "ItemName" varchar(200), "FrgnName" varchar(200), "ItmsGrpCod" integer DEFAULT 100, "CodeBars" varchar(254),
  "InvntItem" char(1) DEFAULT 'Y', "SellItem" char(1) DEFAULT 'Y', "PrchseItem" char(1) DEFAULT 'Y', "AssetItem" char(1) DEFAULT 'N',
  "ManBtchNum" char(1) DEFAULT 'N', "ManSerNum" char(1) DEFAULT 'N', "MngMethod" char(1) DEFAULT 'A', "Phantom" char(1) DEFAULT 'N',
  "IssueMthd" char(1) DEFAULT 'B', "EvalSystem" char(1) DEFAULT 'A', "TreeType" char(1) DEFAULT 'N', "PrcrmntMtd" char(1) DEFAULT 'B',
  "InvntryUom" varchar(100), "BuyUnitMsr" varchar(100), "NumInBuy" numeric(21,6) DEFAULT 1, "NumInSale" numeric(21,6) DEFAULT 1, "SalUnitMsr" varchar(100), "UgpEntry" integer DEFAULT -1, "IUoMEntry" integer, "PUoMEntry" integer, "SUoMEntry" integer,
  "DfltWH" varchar(8), "CardCode" varchar(15), "OnHand" numeric(21,6) DEFAULT 0, "IsCommited" numeric(21,6) DEFAULT 0, "OnOrder" numeric(21,6) DEFAULT 0,
  "AvgPrice" numeric(21,6) DEFAULT 0, "LastPurPrc" numeric(21,6) DEFAULT 0, "LastPurCur" varchar(3), "MinLevel" numeric(21,6) DEFAULT 0, "MaxLevel" numeric(21,6) DEFAULT 0,
  "LeadTime" integer, "ToleranDay" integer, "PlaningSys" char(1) DEFAULT 'N', "OrdrMulti" numeric(21,6), "MinOrdrQty" numeric(21,6),
  "validFor" char(1) DEFAULT 'Y', "frozenFor" char(1) DEFAULT 'N', "ItemType" char(1) DEFAULT 'I', "ByWh" char(1) DEFAULT 'Y', "GLMethod" char(1) DEFAULT 'W',
  "SWeight1" numeric(21,6), "BWeight1" numeric(21,6), "UserText" text, "PicturName" varchar(200), "Canceled" char(1) DEFAULT 'N',
  "UserSign" integer, "CreateDate" timestamp, "UpdateDate" timestamp);
CREATE TABLE IF NOT EXISTS "ITM1" ("ItemCode" varchar(50) NOT NULL, "PriceList" smallint NOT NULL, "Price" numeric(21,6), "Currency" varchar(3), "Factor" numeric(21,6) DEFAULT 1, PRIMARY KEY ("ItemCode", "PriceList"));
CREATE TABLE IF NOT EXISTS "ITM9" ("ItemCode" varchar(50) NOT NULL, "PriceList" smallint NOT NULL, "UomEntry" integer NOT NULL, "Price" numeric(21,6), "Currency" varchar(3), PRIMARY KEY ("ItemCode", "PriceList", "UomEntry"));
CREATE TABLE IF NOT EXISTS "ITM2" ("ItemCode" varchar(50) NOT NULL, "VendorCode" varchar(15) NOT NULL, PRIMARY KEY ("ItemCode", "VendorCode"));
CREATE TABLE IF NOT EXISTS "OPLN" ("ListNum" smallint PRIMARY KEY, "ListName" varchar(32), "BASE_NUM" smallint, "Factor" numeric(21,6) DEFAULT 1, "RoundSys" char(1), "PrimCurr" varchar(3));
CREATE TABLE IF NOT EXISTS "OCYC" ("Code" integer PRIMARY KEY, "Name" varchar(100));
INSERT INTO "OPLN" ("ListNum", "ListName", "BASE_NUM") SELECT 1, 'Price List 01', 1 WHERE NOT EXISTS (SELECT 1 FROM "OPLN");
CREATE TABLE IF NOT EXISTS "OSPP" ("ItemCode" varchar(50) NOT NULL, "CardCode" varchar(15) NOT NULL, "Price" numeric(21,6), "Currency" varchar(3), "Discount" numeric(21,6), "ListNum" smallint, PRIMARY KEY ("ItemCode", "CardCode"));
CREATE TABLE IF NOT EXISTS "OWHS" ("WhsCode" varchar(8) PRIMARY KEY, "WhsName" varchar(100), "Locked" char(1) DEFAULT 'N', "BinActivat" char(1) DEFAULT 'N', "DftBinAbs" integer,
  "BPLid" integer, "Inactive" char(1) DEFAULT 'N', "DropShip" char(1) DEFAULT 'N', "Nettable" char(1) DEFAULT 'Y', "Location" integer, "Street" varchar(100), "City" varchar(100), "Country" varchar(3));
CREATE TABLE IF NOT EXISTS "OITW" ("ItemCode" varchar(50) NOT NULL, "WhsCode" varchar(8) NOT NULL, "OnHand" numeric(21,6) DEFAULT 0, "IsCommited" numeric(21,6) DEFAULT 0,
  "OnOrder" numeric(21,6) DEFAULT 0, "AvgPrice" numeric(21,6) DEFAULT 0, "MinStock" numeric(21,6) DEFAULT 0, "MaxStock" numeric(21,6) DEFAULT 0, "Locked" char(1) DEFAULT 'N',
  "DftBinAbs" integer, "DftBinEnfd" char(1) DEFAULT 'N', PRIMARY KEY ("ItemCode", "WhsCode"));
CREATE TABLE IF NOT EXISTS "OBIN" ("AbsEntry" integer PRIMARY KEY, "BinCode" varchar(228), "AltSortCod" varchar(50), "WhsCode" varchar(8), "Disabled" char(1) DEFAULT 'N', "SysBin" char(1) DEFAULT 'N', "Descr" varchar(50));
CREATE TABLE IF NOT EXISTS "OIBQ" ("AbsEntry" integer PRIMARY KEY, "ItemCode" varchar(50), "BinAbs" integer, "OnHandQty" numeric(21,6), "WhsCode" varchar(8));
CREATE TABLE IF NOT EXISTS "OUOM" ("UomEntry" integer PRIMARY KEY, "UomCode" varchar(20), "UomName" varchar(100), "Locked" char(1) DEFAULT 'N');
CREATE TABLE IF NOT EXISTS "OUGP" ("UgpEntry" integer PRIMARY KEY, "UgpCode" varchar(20), "UgpName" varchar(100), "BaseUom" integer);
CREATE TABLE IF NOT EXISTS "UGP1" ("UgpEntry" integer NOT NULL, "UomEntry" integer NOT NULL, "AltQty" numeric(21,6), "BaseQty" numeric(21,6), "LineNum" integer, PRIMARY KEY ("UgpEntry", "UomEntry"));
CREATE TABLE IF NOT EXISTS "OMRC" ("FirmCode" integer PRIMARY KEY, "FirmName" varchar(30));
CREATE TABLE IF NOT EXISTS "OBTN" ("AbsEntry" integer PRIMARY KEY, "ItemCode" varchar(50) NOT NULL, "SysNumber" integer NOT NULL, "DistNumber" varchar(36), "MnfSerial" varchar(36),
  "LotNumber" varchar(36), "ExpDate" timestamp, "MnfDate" timestamp, "InDate" timestamp, "Location" varchar(100), "Notes" text, "Status" char(1) DEFAULT '0',
  "Quantity" numeric(21,6) DEFAULT 0, "CreateDate" timestamp, "ItemName" varchar(200), "ObjType" varchar(20) DEFAULT '10000044');
CREATE TABLE IF NOT EXISTS "OBTQ" ("AbsEntry" integer PRIMARY KEY, "ItemCode" varchar(50), "SysNumber" integer, "WhsCode" varchar(8), "Quantity" numeric(21,6) DEFAULT 0,
  "CommitQty" numeric(21,6) DEFAULT 0, "MdAbsEntry" integer);
CREATE TABLE IF NOT EXISTS "OSRN" ("AbsEntry" integer PRIMARY KEY, "ItemCode" varchar(50) NOT NULL, "SysNumber" integer NOT NULL, "DistNumber" varchar(36), "MnfSerial" varchar(36),
  "LotNumber" varchar(36), "ExpDate" timestamp, "MnfDate" timestamp, "InDate" timestamp, "Location" varchar(100), "Notes" text, "Status" char(1) DEFAULT '0',
  "CreateDate" timestamp, "ItemName" varchar(200), "ObjType" varchar(20) DEFAULT '10000045');
CREATE TABLE IF NOT EXISTS "OINS" ("insID" integer PRIMARY KEY, "itemCode" varchar(50), "internalSN" varchar(36));
CREATE TABLE IF NOT EXISTS "OSRQ" ("AbsEntry" integer PRIMARY KEY, "ItemCode" varchar(50), "SysNumber" integer, "WhsCode" varchar(8), "Quantity" numeric(21,6) DEFAULT 0, "MdAbsEntry" integer);
CREATE TABLE IF NOT EXISTS "OSRI" ("ItemCode" varchar(50) NOT NULL, "SysSerial" integer NOT NULL, "IntrSerial" varchar(36), "SuppSerial" varchar(36), "BatchId" varchar(36),
  "WhsCode" varchar(8), "Status" smallint DEFAULT 0, "ExpDate" timestamp, "PrdDate" timestamp, "InDate" timestamp, PRIMARY KEY ("ItemCode", "SysSerial"));
CREATE TABLE IF NOT EXISTS "OIBT" ("ItemCode" varchar(50) NOT NULL, "BatchNum" varchar(36) NOT NULL, "WhsCode" varchar(8) NOT NULL, "Quantity" numeric(21,6) DEFAULT 0,
  "ExpDate" timestamp, "PrdDate" timestamp, "InDate" timestamp, "SysNumber" integer, PRIMARY KEY ("ItemCode", "BatchNum", "WhsCode"));
CREATE TABLE IF NOT EXISTS "OITL" ("LogEntry" integer PRIMARY KEY, "ItemCode" varchar(50), "DocEntry" integer, "DocLine" integer, "DocType" integer, "DocNum" integer,
  "DocQty" numeric(21,6), "DefinedQty" numeric(21,6), "LocCode" varchar(8), "LocType" integer, "DocDate" timestamp, "BaseType" integer, "BaseEntry" integer, "BaseLine" integer, "ApplyType" integer, "ApplyEntry" integer, "ApplyLine" integer);
CREATE TABLE IF NOT EXISTS "ITL1" ("LogEntry" integer NOT NULL, "ItemCode" varchar(50), "SysNumber" integer NOT NULL, "Quantity" numeric(21,6), "AllocQty" numeric(21,6), "MdAbsEntry" integer, PRIMARY KEY ("LogEntry", "SysNumber"));
CREATE TABLE IF NOT EXISTS "OITT" ("Code" varchar(50) PRIMARY KEY, "TreeType" char(1) DEFAULT 'P', "Qauntity" numeric(21,6) DEFAULT 1, "ToWH" varchar(8), "PriceList" smallint,
  "HideComp" char(1) DEFAULT 'N', "PlAvgSize" numeric(21,6) DEFAULT 1, "Name" varchar(200), "CreateDate" timestamp, "UpdateDate" timestamp, "UserSign" integer, "Project" varchar(20), "OcrCode" varchar(8));
CREATE TABLE IF NOT EXISTS "ITT1" ("Father" varchar(50) NOT NULL, "ChildNum" integer NOT NULL, "VisOrder" integer, "Code" varchar(50), "Quantity" numeric(21,6), "Warehouse" varchar(8),
  "Price" numeric(21,6), "Currency" varchar(3), "PriceList" smallint, "IssueMthd" char(1) DEFAULT 'B', "Comment" text, "Type" integer DEFAULT 4, "Object" varchar(20), PRIMARY KEY ("Father", "ChildNum"));

-- Business partners, accounts, dimensions ---------------------------------------------------------
CREATE TABLE IF NOT EXISTS "OCRG" ("GroupCode" smallint PRIMARY KEY, "GroupName" varchar(20), "GroupType" char(1));
ALTER TABLE "OCRG" ADD COLUMN IF NOT EXISTS "Locked" char(1) DEFAULT 'N';
CREATE TABLE IF NOT EXISTS "OCRD" ("CardCode" varchar(15) PRIMARY KEY, "CardName" varchar(100), "CardType" char(1) DEFAULT 'C', "GroupCode" smallint, "Currency" varchar(3),
  "ListNum" smallint DEFAULT 1, "validFor" char(1) DEFAULT 'Y', "frozenFor" char(1) DEFAULT 'N', "Phone1" varchar(20), "E_Mail" varchar(100), "Address" varchar(100),
  "Country" varchar(3), "LicTradNum" varchar(32), "Balance" numeric(21,6) DEFAULT 0, "CreateDate" timestamp);
CREATE TABLE IF NOT EXISTS "CRD1" ("CardCode" varchar(15) NOT NULL, "Address" varchar(50) NOT NULL, "AdresType" char(1) NOT NULL, "Street" varchar(100), "City" varchar(100),
  "ZipCode" varchar(20), "Country" varchar(3), "LineNum" integer, PRIMARY KEY ("CardCode", "Address", "AdresType"));
CREATE TABLE IF NOT EXISTS "OCPR" ("CntctCode" integer PRIMARY KEY, "CardCode" varchar(15), "Name" varchar(50), "FirstName" varchar(50), "LastName" varchar(50), "E_MailL" varchar(100), "Tel1" varchar(20));
CREATE TABLE IF NOT EXISTS "OACT" ("AcctCode" varchar(15) PRIMARY KEY, "AcctName" varchar(100), "FormatCode" varchar(210), "Postable" char(1) DEFAULT 'Y', "ActType" char(1) DEFAULT 'N',
  "Levels" smallint, "FatherNum" varchar(15), "GroupMask" smallint, "ActCurr" varchar(3), "CurrTotal" numeric(21,6) DEFAULT 0, "LocManTran" char(1) DEFAULT 'N', "Finanse" char(1) DEFAULT 'N');
CREATE TABLE IF NOT EXISTS "ODIM" ("DimCode" smallint PRIMARY KEY, "DimName" varchar(15), "DimActive" char(1) DEFAULT 'N', "DimDesc" varchar(30));
INSERT INTO "ODIM" ("DimCode", "DimName", "DimActive", "DimDesc") SELECT d, 'Dimension ' || d, CASE WHEN d = 1 THEN 'Y' ELSE 'N' END, 'Dimension ' || d FROM generate_series(1, 5) d
  WHERE NOT EXISTS (SELECT 1 FROM "ODIM");
CREATE TABLE IF NOT EXISTS "OPRC" ("PrcCode" varchar(8) PRIMARY KEY, "PrcName" varchar(30), "DimCode" smallint DEFAULT 1, "Active" char(1) DEFAULT 'Y', "ValidFrom" timestamp, "ValidTo" timestamp, "CCTypeCode" varchar(8));
CREATE TABLE IF NOT EXISTS "OOCR" ("OcrCode" varchar(8) PRIMARY KEY, "OcrName" varchar(30), "DimCode" smallint DEFAULT 1, "Active" char(1) DEFAULT 'Y', "OcrTotal" numeric(21,6));
CREATE TABLE IF NOT EXISTS "OCR1" ("OcrCode" varchar(8) NOT NULL, "PrcCode" varchar(8) NOT NULL, "PrcAmount" numeric(21,6), "OcrTotal" numeric(21,6), "ValidFrom" timestamp NOT NULL DEFAULT '1900-01-01', "ValidTo" timestamp, PRIMARY KEY ("OcrCode", "PrcCode", "ValidFrom"));
CREATE TABLE IF NOT EXISTS "OPRJ" ("PrjCode" varchar(20) PRIMARY KEY, "PrjName" varchar(100), "Active" char(1) DEFAULT 'Y', "ValidFrom" timestamp, "ValidTo" timestamp);
CREATE TABLE IF NOT EXISTS "OMPF" ("AbsEntry" integer PRIMARY KEY, "Name" varchar(100));
CREATE TABLE IF NOT EXISTS "CSHS" ("IndexID" integer PRIMARY KEY, "FormID" varchar(20), "ItemID" varchar(50), "ColID" varchar(50), "ActionT" smallint, "QueryId" integer,
  "Refresh" char(1) DEFAULT 'N', "FieldID" varchar(50), "FrceRfrsh" char(1) DEFAULT 'N', "ByField" char(1) DEFAULT 'N');
CREATE TABLE IF NOT EXISTS "OUQR" ("IntrnalKey" integer PRIMARY KEY, "QCategory" integer, "QName" varchar(100), "QString" text, "QType" char(1) DEFAULT 'W');
CREATE TABLE IF NOT EXISTS "OQCN" ("CategoryId" integer PRIMARY KEY, "CatName" varchar(100), "PermMask" varchar(20));
CREATE TABLE IF NOT EXISTS "OALT" ("Code" integer PRIMARY KEY, "Name" varchar(100), "Type" char(1), "Priority" varchar(1), "Active" char(1), "QueryId" integer, "Param" varchar(254),
  "ExecDaY" integer, "FrqncyIntr" integer, "FrqncyType" varchar(1), "ExecTime" integer, "History" char(1), "UserSign" integer);
CREATE TABLE IF NOT EXISTS "RTYP" ("AbsEntry" integer PRIMARY KEY, "CODE" varchar(20), "NAME" varchar(100), "ADD_NAME" varchar(100), "FRM_TYPE" varchar(20), "MNU_ID" varchar(50), "DEFLT_REP" varchar(20));

-- Journal entries --------------------------------------------------------------------------------
CREATE TABLE IF NOT EXISTS "OJDT" ("TransId" integer PRIMARY KEY, "Number" integer, "Series" integer, "TransType" varchar(20), "BaseRef" varchar(11), "CreatedBy" integer,
  "RefDate" timestamp, "DueDate" timestamp, "TaxDate" timestamp, "Memo" varchar(50), "Ref1" varchar(100), "Ref2" varchar(100), "Ref3" varchar(27), "TransCode" varchar(4),
  "Project" varchar(20), "LocTotal" numeric(21,6), "SysTotal" numeric(21,6), "StornoToTr" integer, "AutoStorno" char(1) DEFAULT 'N', "StornoDate" timestamp,
  "ObjType" varchar(20) DEFAULT '30', "UserSign" integer, "CreateDate" timestamp, "BPLId" integer);
CREATE TABLE IF NOT EXISTS "JDT1" ("TransId" integer NOT NULL, "Line_ID" integer NOT NULL, "Account" varchar(15), "ShortName" varchar(15), "ContraAct" varchar(15),
  "Debit" numeric(21,6) DEFAULT 0, "Credit" numeric(21,6) DEFAULT 0, "SYSDeb" numeric(21,6) DEFAULT 0, "SYSCred" numeric(21,6) DEFAULT 0, "FCDebit" numeric(21,6) DEFAULT 0,
  "FCCredit" numeric(21,6) DEFAULT 0, "FCCurrency" varchar(3), "LineMemo" varchar(50), "Ref1" varchar(100), "Ref2" varchar(100), "Ref3Line" varchar(27), "RefDate" timestamp,
  "DueDate" timestamp, "TaxDate" timestamp, "ProfitCode" varchar(8), "OcrCode2" varchar(8), "OcrCode3" varchar(8), "OcrCode4" varchar(8), "OcrCode5" varchar(8),
  "Project" varchar(20), "TransType" varchar(20), "BaseRef" varchar(11), "CreatedBy" integer, "ObjType" varchar(20) DEFAULT '30', "BPLId" integer, PRIMARY KEY ("TransId", "Line_ID"));

-- Production orders ---------------------------------------------------------------------------------
CREATE TABLE IF NOT EXISTS "OWOR" ("DocEntry" integer PRIMARY KEY, "DocNum" integer, "Series" integer, "ItemCode" varchar(50), "Status" char(1) DEFAULT 'P', "Type" char(1) DEFAULT 'S',
  "PlannedQty" numeric(21,6), "CmpltQty" numeric(21,6) DEFAULT 0, "RjctQty" numeric(21,6) DEFAULT 0, "PostDate" timestamp, "DueDate" timestamp, "StartDate" timestamp,
  "Warehouse" varchar(8), "OriginType" char(1) DEFAULT 'M', "OriginAbs" integer, "OriginNum" integer, "CardCode" varchar(15), "Project" varchar(20), "Comments" text,
  "UserSign" integer, "ObjType" varchar(20) DEFAULT '202', "Uom" varchar(100), "BPLId" integer);
CREATE TABLE IF NOT EXISTS "WOR1" ("DocEntry" integer NOT NULL, "LineNum" integer NOT NULL, "VisOrder" integer, "ItemCode" varchar(50), "BaseQty" numeric(21,6), "PlannedQty" numeric(21,6),
  "IssuedQty" numeric(21,6) DEFAULT 0, "IssueType" char(1) DEFAULT 'B', "wareHouse" varchar(8), "ItemType" integer DEFAULT 4, "UomEntry" integer, PRIMARY KEY ("DocEntry", "LineNum"));
CREATE TABLE IF NOT EXISTS "OMRV" ("DocEntry" integer PRIMARY KEY, "DocNum" integer, "DocDate" timestamp, "Comments" text, "RevalType" char(1), "ObjType" varchar(20) DEFAULT '162', "TransId" integer);
CREATE TABLE IF NOT EXISTS "MRV1" ("DocEntry" integer NOT NULL, "LineNum" integer NOT NULL, "ItemCode" varchar(50), "Price" numeric(21,6), "WhsCode" varchar(8), PRIMARY KEY ("DocEntry", "LineNum"));

-- Inventory counting, posting and opening balance
CREATE TABLE IF NOT EXISTS "OINC" ("DocEntry" integer PRIMARY KEY, "DocNum" integer, "Series" integer, "CountDate" timestamp, "Status" char(1) DEFAULT 'O', "Remarks" text, "UserSign" integer);
CREATE TABLE IF NOT EXISTS "INC1" ("DocEntry" integer NOT NULL, "LineNum" integer NOT NULL, "ItemCode" varchar(50), "WhsCode" varchar(8), "InWhsQty" numeric(21,6),
  "CountQty" numeric(21,6), "Counted" char(1) DEFAULT 'N', "BinEntry" integer, PRIMARY KEY ("DocEntry", "LineNum"));
CREATE TABLE IF NOT EXISTS "OIQR" ("DocEntry" integer PRIMARY KEY, "DocNum" integer, "Series" integer, "DocDate" timestamp, "Remarks" text, "UserSign" integer);
CREATE TABLE IF NOT EXISTS "IQR1" ("DocEntry" integer NOT NULL, "LineNum" integer NOT NULL, "ItemCode" varchar(50), "WhsCode" varchar(8), "InWhsQty" numeric(21,6),
  "CountQty" numeric(21,6), "Quantity" numeric(21,6), "Price" numeric(21,6), "BaseType" integer, "BaseEntry" integer, "BaseLine" integer, PRIMARY KEY ("DocEntry", "LineNum"));
CREATE TABLE IF NOT EXISTS "OIQI" ("DocEntry" integer PRIMARY KEY, "DocNum" integer, "Series" integer, "DocDate" timestamp, "Remarks" text, "UserSign" integer);
CREATE TABLE IF NOT EXISTS "IQI1" ("DocEntry" integer NOT NULL, "LineNum" integer NOT NULL, "ItemCode" varchar(50), "WhsCode" varchar(8), "Quantity" numeric(21,6),
  "Price" numeric(21,6), PRIMARY KEY ("DocEntry", "LineNum"));

-- MRP recommendations
CREATE TABLE IF NOT EXISTS "ORCM" ("DocEntry" integer PRIMARY KEY, "ItemCode" varchar(50), "Quantity" numeric(21,6), "DueDate" timestamp, "Warehouse" varchar(8),
  "OrderType" char(1), "Status" char(1) DEFAULT 'O', "ObjAbs" integer, "DocType" integer);

-- Numbering series -----------------------------------------------------------------------------------
CREATE TABLE IF NOT EXISTS "ONNM" ("ObjectCode" varchar(20) PRIMARY KEY, "AutoKey" integer DEFAULT 1, "DfltSeries" integer, "DocSubType" varchar(2) DEFAULT '--');
CREATE TABLE IF NOT EXISTS "NNM1" ("Series" integer PRIMARY KEY, "SeriesName" varchar(8), "ObjectCode" varchar(20), "DocSubType" varchar(2) DEFAULT '--', "Indicator" varchar(10) DEFAULT 'Default',
  "GroupCode" varchar(2) DEFAULT '1', "InitialNum" integer DEFAULT 1, "NextNumber" integer DEFAULT 1, "LastNum" integer, "BeginStr" varchar(20), "EndStr" varchar(20),
  "Remark" varchar(60), "Locked" char(1) DEFAULT 'N', "BPLId" integer, "IsManual" char(1) DEFAULT 'N');
CREATE TABLE IF NOT EXISTS "NNM2" ("ObjectCode" varchar(20) NOT NULL, "UserSign" integer NOT NULL, "Series" integer, "DocSubType" varchar(2) NOT NULL DEFAULT '--', PRIMARY KEY ("ObjectCode", "UserSign", "DocSubType"));
CREATE TABLE IF NOT EXISTS "OFPR" ("AbsEntry" integer PRIMARY KEY, "Code" varchar(20), "Name" varchar(20), "F_RefDate" timestamp, "T_RefDate" timestamp, "Indicator" varchar(10) DEFAULT 'Default');

-- User tables, fields, keys and objects (written through the metadata objects) ----------------------
CREATE TABLE IF NOT EXISTS "OUTB" ("TableName" varchar(20) PRIMARY KEY, "Descr" varchar(30), "ObjectType" integer DEFAULT 0, "Archivable" char(1) DEFAULT 'N',
  "ArchivDate" timestamp, "UsedInObj" varchar(50), "LogTable" varchar(20));
CREATE TABLE IF NOT EXISTS "CUFD" ("TableID" varchar(20) NOT NULL, "FieldID" integer NOT NULL, "AliasID" varchar(50), "Descr" varchar(80), "TypeID" varchar(1), "EditType" varchar(1),
  "SizeID" integer, "EditSize" integer, "Dflt" varchar(254), "NotNull" char(1) DEFAULT 'N', "IndexID" integer, "RTable" varchar(20), "RelUDO" varchar(50), "Sys" char(1) DEFAULT 'N',
  PRIMARY KEY ("TableID", "FieldID"));
CREATE TABLE IF NOT EXISTS "UFD1" ("TableID" varchar(20) NOT NULL, "FieldID" integer NOT NULL, "IndexID" integer NOT NULL, "FldValue" varchar(254), "Descr" varchar(254), PRIMARY KEY ("TableID", "FieldID", "IndexID"));
CREATE TABLE IF NOT EXISTS "OUKD" ("TableName" varchar(20) NOT NULL, "KeyId" integer NOT NULL, "KeyName" varchar(50), "UniqueKey" char(1) DEFAULT 'N', PRIMARY KEY ("TableName", "KeyId"));
CREATE TABLE IF NOT EXISTS "UKD1" ("TableName" varchar(20) NOT NULL, "KeyId" integer NOT NULL, "ColumnNo" integer NOT NULL, "ColAlias" varchar(50), PRIMARY KEY ("TableName", "KeyId", "ColumnNo"));
CREATE TABLE IF NOT EXISTS "OUDO" ("Code" varchar(50) PRIMARY KEY, "Name" varchar(100), "TableName" varchar(20), "LogTable" varchar(20), "ArchvTable" varchar(20), "TYPE" varchar(1),
  "MngSeries" char(1) DEFAULT 'N', "CanDelete" char(1) DEFAULT 'N', "CanClose" char(1) DEFAULT 'N', "CanCancel" char(1) DEFAULT 'N', "CanFind" char(1) DEFAULT 'N',
  "CanYrTrnsf" char(1) DEFAULT 'N', "CanDefForm" char(1) DEFAULT 'N', "CanLog" char(1) DEFAULT 'N', "CanArchive" char(1) DEFAULT 'N', "CanApprov" char(1) DEFAULT 'N',
  "OvrWrtDll" char(1) DEFAULT 'N', "UseUniqueK" char(1) DEFAULT 'N', "NewForm" char(1) DEFAULT 'N', "MenuItem" char(1) DEFAULT 'N', "ExtName" varchar(200),
  "MenuCapt" varchar(254), "FatherMenu" integer, "Position" integer, "MenuUid" varchar(50));
CREATE TABLE IF NOT EXISTS "UDO1" ("Code" varchar(50) NOT NULL, "SonNum" integer NOT NULL, "TableName" varchar(20), "ObjName" varchar(50), "LogName" varchar(20), PRIMARY KEY ("Code", "SonNum"));
CREATE TABLE IF NOT EXISTS "UDO2" ("Code" varchar(50) NOT NULL, "ColumnNum" integer NOT NULL, "ColAlias" varchar(50), "ColumDesc" varchar(100), PRIMARY KEY ("Code", "ColumnNum"));
CREATE TABLE IF NOT EXISTS "OCFL" ("ObjName" varchar(50) PRIMARY KEY);
CREATE TABLE IF NOT EXISTS "CFL1" ("ObjName" varchar(50) NOT NULL, "LineNum" integer NOT NULL, "FieldNo" varchar(50), "DispName" varchar(100), "GroupBy" char(1), "Visible" char(1),
  "ShowType" char(1), "SortOrder" integer, "VisIndex" integer, PRIMARY KEY ("ObjName", "LineNum"));
-- Valid values of the client's own fields (what SBObob.GetFieldValidValues answers for them).
CREATE TABLE IF NOT EXISTS "DI_FIELD_VALUES" ("TableName" varchar(20) NOT NULL, "FieldName" varchar(50) NOT NULL, "IndexID" integer NOT NULL, "FldValue" varchar(254), "Descr" varchar(254),
  PRIMARY KEY ("TableName", "FieldName", "IndexID"));

INSERT INTO "DI_FIELD_VALUES" SELECT 'OBTN', 'Status', v.i, v.val, v.descr FROM (VALUES (0, '0', 'Released'), (1, '1', 'Not Accessible'), (2, '2', 'Locked')) v(i, val, descr)
  WHERE NOT EXISTS (SELECT 1 FROM "DI_FIELD_VALUES" WHERE "TableName" = 'OBTN' AND "FieldName" = 'Status');
INSERT INTO "DI_FIELD_VALUES" SELECT t.tab, t.fld, v.i, v.val, v.descr
  FROM (VALUES ('OITL', 'BaseType'), ('OITL', 'DocType'), ('OJDT', 'TransType')) t(tab, fld),
       (VALUES (0, '13', 'A/R Invoice'), (1, '14', 'A/R Credit Memo'), (2, '15', 'Delivery'), (3, '16', 'Return'), (4, '17', 'Sales Order'),
               (5, '18', 'A/P Invoice'), (6, '19', 'A/P Credit Memo'), (7, '20', 'Goods Receipt PO'), (8, '21', 'Goods Return'), (9, '22', 'Purchase Order'),
               (10, '30', 'Journal Entry'), (11, '59', 'Goods Receipt'), (12, '60', 'Goods Issue'), (13, '67', 'Inventory Transfer'),
               (14, '162', 'Inventory Revaluation'), (15, '202', 'Production Order')) v(i, val, descr)
  WHERE NOT EXISTS (SELECT 1 FROM "DI_FIELD_VALUES" x WHERE x."TableName" = t.tab AND x."FieldName" = t.fld);

-- Marketing and inventory documents: one header and one lines table per document type --------------
DO $$
DECLARE
  t text;
  objtype text;
  pairs text[][] := ARRAY[
    ['OINV','13'], ['ORIN','14'], ['ODLN','15'], ['ORDN','16'], ['ORDR','17'], ['OQUT','23'], ['OPCH','18'], ['ORPC','19'], ['OPDN','20'], ['ORPD','21'],
    ['OPOR','22'], ['OPQT','540000006'], ['OPRQ','1470000113'], ['OIGN','59'], ['OIGE','60'], ['ODRF','112'], ['OCPI','163'], ['OCPV','164'], ['OCSI','165'],
    ['OCSV','166'], ['OWTR','67'], ['OWTQ','1250000001']];
  i integer;
BEGIN
  FOR i IN 1 .. array_length(pairs, 1) LOOP
    t := pairs[i][1];
    objtype := pairs[i][2];
    EXECUTE format('CREATE TABLE IF NOT EXISTS %I ("DocEntry" integer PRIMARY KEY, "DocNum" integer, "Series" integer, "ObjType" varchar(20) DEFAULT %L, '
      || '"DocType" char(1) DEFAULT ''I'', "DocStatus" char(1) DEFAULT ''O'', "CANCELED" char(1) DEFAULT ''N'', "DocDate" timestamp, "DocDueDate" timestamp, "TaxDate" timestamp, '
      || '"CardCode" varchar(15), "CardName" varchar(100), "NumAtCard" varchar(100), "Comments" text, "JrnlMemo" varchar(50), "DocCur" varchar(3), "DocRate" numeric(21,6) DEFAULT 1, '
      || '"DocTotal" numeric(21,6) DEFAULT 0, "DiscPrcnt" numeric(21,6) DEFAULT 0, "TransId" integer, "ReqDate" timestamp, "Requester" varchar(25), "ReqType" integer, '
      || '"Filler" varchar(8), "ToWhsCode" varchar(8), "BPLId" integer, "Project" varchar(20), "UserSign" integer, "CreateDate" timestamp, "UpdateDate" timestamp, '
      || '"WddStatus" char(1) DEFAULT ''-'', "DataSource" char(1), "Confirmed" char(1) DEFAULT ''Y'', "Ref1" varchar(11), "Ref2" varchar(11), "OwnerCode" integer, "SlpCode" integer DEFAULT -1)', t, objtype);
    EXECUTE format('CREATE TABLE IF NOT EXISTS %I ("DocEntry" integer NOT NULL, "LineNum" integer NOT NULL, "VisOrder" integer, "ObjType" varchar(20) DEFAULT %L, '
      || '"LineStatus" char(1) DEFAULT ''O'', "ItemCode" varchar(50), "Dscription" varchar(200), "Quantity" numeric(21,6) DEFAULT 0, "OpenQty" numeric(21,6) DEFAULT 0, '
      || '"InvQty" numeric(21,6) DEFAULT 0, "Price" numeric(21,6) DEFAULT 0, "PriceBefDi" numeric(21,6) DEFAULT 0, "Currency" varchar(3), "Rate" numeric(21,6) DEFAULT 0, '
      || '"DiscPrcnt" numeric(21,6) DEFAULT 0, "LineTotal" numeric(21,6) DEFAULT 0, "StockPrice" numeric(21,6) DEFAULT 0, "WhsCode" varchar(8), "FromWhsCod" varchar(8), '
      || '"AcctCode" varchar(15), "OcrCode" varchar(8), "OcrCode2" varchar(8), "OcrCode3" varchar(8), "OcrCode4" varchar(8), "OcrCode5" varchar(8), "Project" varchar(20), '
      || '"BaseType" integer DEFAULT -1, "BaseEntry" integer, "BaseLine" integer, "BaseRef" varchar(16), "TrgetEntry" integer, "TargetType" integer DEFAULT -1, '
      || '"UomEntry" integer, "UomCode" varchar(20), "unitMsr" varchar(100), "NumPerMsr" numeric(21,6) DEFAULT 1, "UseBaseUn" char(1) DEFAULT ''N'', '
      || '"ShipDate" timestamp, "PQTReqDate" timestamp, "PQTReqQty" numeric(21,6), "LineVendor" varchar(15), "AgrNo" integer, "BaseCard" varchar(15), '
      || '"DocDate" timestamp, "TreeType" char(1) DEFAULT ''N'', "SerialNum" varchar(17), PRIMARY KEY ("DocEntry", "LineNum"))', substr(t, 2) || '1', objtype);
  END LOOP;
END $$;

-- Columns added after a table's first version (a database made earlier gets them here) ----------
ALTER TABLE "OCR1" ADD COLUMN IF NOT EXISTS "OcrTotal" numeric(21,6);
ALTER TABLE "OCLT" ADD COLUMN IF NOT EXISTS "Code" integer;
ALTER TABLE "OCLS" ADD COLUMN IF NOT EXISTS "Code" integer;
ALTER TABLE "OCLS" ADD COLUMN IF NOT EXISTS "Type" integer;
ALTER TABLE "OADM" ADD COLUMN IF NOT EXISTS "AutoITW" char(1) DEFAULT 'Y';
ALTER TABLE "OADM" ADD COLUMN IF NOT EXISTS "EnAutoRsz" char(1) DEFAULT 'N';
ALTER TABLE "OADM" ADD COLUMN IF NOT EXISTS "InstFixAst" char(1) DEFAULT 'N';
ALTER TABLE "OADM" ADD COLUMN IF NOT EXISTS "MDStyle" char(1);
-- The user signature of the company record (the pick receipt screen preselects that user's employee): the stand-in's user, manager.
ALTER TABLE "OADM" ADD COLUMN IF NOT EXISTS "UserSign" integer DEFAULT 1;
-- The line quantity the batch screens read: the document unit's quantity for '0', the document quantity (DocQuan) for '1'.
ALTER TABLE "OADM" ADD COLUMN IF NOT EXISTS "DspBUoM" char(1) DEFAULT '1';
ALTER TABLE "CINF" ADD COLUMN IF NOT EXISTS "EnbSgmnAct" char(1) DEFAULT 'N';
ALTER TABLE "OBIN" ADD COLUMN IF NOT EXISTS "AltSortCod" varchar(50);
ALTER TABLE "OITM" ADD COLUMN IF NOT EXISTS "NumInBuy" numeric(21,6) DEFAULT 1;
ALTER TABLE "OITM" ADD COLUMN IF NOT EXISTS "NumInSale" numeric(21,6) DEFAULT 1;
ALTER TABLE "OITM" ADD COLUMN IF NOT EXISTS "CompoWH" char(1) DEFAULT 'B';
ALTER TABLE "OITM" ADD COLUMN IF NOT EXISTS "OrdrIntrvl" integer;
ALTER TABLE "OITM" ADD COLUMN IF NOT EXISTS "ReorderQty" numeric(21,6) DEFAULT 0;
ALTER TABLE "OOAT" ADD COLUMN IF NOT EXISTS "Series" integer;
-- The accounts a purchase posts on: the item group's allocation account, the vendor's payable account.
ALTER TABLE "OITB" ADD COLUMN IF NOT EXISTS "TransferAc" varchar(15);
ALTER TABLE "OCRD" ADD COLUMN IF NOT EXISTS "DebPayAcct" varchar(15);
DO $$
DECLARE
  t text;
BEGIN
  FOREACH t IN ARRAY ARRAY['OINV','ORIN','ODLN','ORDN','ORDR','OQUT','OPCH','ORPC','OPDN','ORPD','OPOR','OPQT','OPRQ','OIGN','OIGE','ODRF','OCPI','OCPV','OCSI','OCSV','OWTR','OWTQ'] LOOP
    EXECUTE format('ALTER TABLE %I ADD COLUMN IF NOT EXISTS "DataSource" char(1)', t);
    EXECUTE format('ALTER TABLE %I ADD COLUMN IF NOT EXISTS "Confirmed" char(1) DEFAULT ''Y''', t);
  END LOOP;
END $$;

-- A database made before: the permission tree's IDs and form types as long as the add-on's, and
-- OUPT's AbsId holding the permission ID (the lower-case views are made again below).
DO $$
DECLARE
  r record;
BEGIN
  FOR r IN SELECT table_name, column_name FROM information_schema.columns
           WHERE table_schema = current_schema() AND character_maximum_length < 50
             AND (table_name, column_name) IN (('OUPT', 'PermId'), ('OUPT', 'FatherId'), ('UPT1', 'PermId'), ('UPT1', 'FormType'), ('USR3', 'PermId'))
  LOOP
    EXECUTE format('DROP VIEW IF EXISTS %I', lower(r.table_name));
    EXECUTE format('ALTER TABLE %I ALTER COLUMN %I TYPE varchar(50)', r.table_name, r.column_name);
  END LOOP;
  IF EXISTS (SELECT 1 FROM information_schema.columns WHERE table_schema = current_schema() AND table_name = 'OUPT' AND column_name = 'AbsId' AND data_type = 'integer') THEN
    DROP VIEW IF EXISTS oupt;
    ALTER TABLE "OUPT" ALTER COLUMN "AbsId" TYPE varchar(50) USING "PermId";
  END IF;
END $$;

-- Lower-case views: a client table named without quotes (PostgreSQL folds the name to lower case)
-- finds the table. The stand-in's UserFieldsMD makes such a view again when it changes the table's
-- columns, so the view shows the user fields too.
DO $$
DECLARE
  r record;
BEGIN
  FOR r IN SELECT table_name FROM information_schema.tables
           WHERE table_schema = current_schema() AND table_type = 'BASE TABLE' AND table_name ~ '^[A-Z][A-Z0-9]+$'
  LOOP
    IF NOT EXISTS (SELECT 1 FROM information_schema.tables WHERE table_schema = current_schema() AND table_name = lower(r.table_name)) THEN
      EXECUTE format('CREATE VIEW %I AS SELECT * FROM %I', lower(r.table_name), r.table_name);
    END IF;
  END LOOP;
END $$;
-- The company setting that keeps an item's cost per warehouse (Y) or for the company (N).
ALTER TABLE "OADM" ADD COLUMN IF NOT EXISTS "PriceSys" char(1) DEFAULT 'N';
-- The company setting that keeps a perpetual inventory (Y) or not (N).
ALTER TABLE "OADM" ADD COLUMN IF NOT EXISTS "ContInvnt" char(1) DEFAULT 'N';
-- The client's saved grid filters: one row a rule (user, form, grid, 1-based grid column, rule number, values).
CREATE TABLE IF NOT EXISTS "GFL1" ("UserCode" integer, "FormID" varchar(50), "GridID" varchar(50), "GridColumn" integer, "FilterRule" integer, "Value" varchar(254), "ValueTo" varchar(254));
-- An activity's contact person, duration (and its unit), recurrence pattern.
ALTER TABLE "OCLG" ADD COLUMN IF NOT EXISTS "CntctCode" integer;
ALTER TABLE "OCLG" ADD COLUMN IF NOT EXISTS "Duration" numeric(19,6);
ALTER TABLE "OCLG" ADD COLUMN IF NOT EXISTS "DurType" char(1) DEFAULT 'M';
ALTER TABLE "OCLG" ADD COLUMN IF NOT EXISTS "RecurPat" char(1) DEFAULT 'N';
-- The items' properties (the client's 64 item property names), read by the item properties selector.
CREATE TABLE IF NOT EXISTS "OITG" ("ItmsTypCod" integer PRIMARY KEY, "ItmsGrpNam" varchar(20));
INSERT INTO "OITG" ("ItmsTypCod", "ItmsGrpNam") SELECT g, 'Items Property ' || g FROM generate_series(1, 64) g ON CONFLICT DO NOTHING;
-- A branch's foreign name.
-- A branch's foreign name (the maintainable item screen lists branches as "name (foreign name)").
ALTER TABLE "OBPL" ADD COLUMN IF NOT EXISTS "BPLFrName" varchar(100);
-- An inventory transfer line's manufacturing order reference (the transfers made from a manufacturing
-- order fill them; a purchase document copied from a transfer reads them).
ALTER TABLE "WTR1" ADD COLUMN IF NOT EXISTS "U_DocEntry" varchar(11);
ALTER TABLE "WTR1" ADD COLUMN IF NOT EXISTS "U_DocNum" varchar(11);
ALTER TABLE "WTR1" ADD COLUMN IF NOT EXISTS "U_ItemType" varchar(2);
ALTER TABLE "WTR1" ADD COLUMN IF NOT EXISTS "U_LineNum" integer;
-- A time from text in a format (TO_TIME(text, 'HHMI')); HH is the hour of the day.
CREATE OR REPLACE FUNCTION to_time(a text, f text) RETURNS time LANGUAGE sql IMMUTABLE AS 'SELECT to_timestamp(a, replace(replace(f, ''HH24'', ''HH''), ''HH'', ''HH24''))::time';
-- A purchase order's, purchase request's, goods receipt PO's and goods return's line: its manufacturing
-- order reference (the subcontracting procurement report lists the lines of an order's resources and items).
ALTER TABLE "POR1" ADD COLUMN IF NOT EXISTS "U_DocEntry" integer;
ALTER TABLE "POR1" ADD COLUMN IF NOT EXISTS "U_ItemType" varchar(2);
ALTER TABLE "POR1" ADD COLUMN IF NOT EXISTS "U_LineNum" integer;
ALTER TABLE "PRQ1" ADD COLUMN IF NOT EXISTS "U_DocEntry" integer;
ALTER TABLE "PRQ1" ADD COLUMN IF NOT EXISTS "U_ItemType" varchar(2);
ALTER TABLE "PRQ1" ADD COLUMN IF NOT EXISTS "U_LineNum" integer;
-- A purchase request line's vendor code (the report joins the business partner on it).
ALTER TABLE "PRQ1" ADD COLUMN IF NOT EXISTS "VendorNum" varchar(15);
ALTER TABLE "PDN1" ADD COLUMN IF NOT EXISTS "U_DocEntry" integer;
ALTER TABLE "PDN1" ADD COLUMN IF NOT EXISTS "U_ItemType" varchar(2);
ALTER TABLE "PDN1" ADD COLUMN IF NOT EXISTS "U_LineNum" integer;
ALTER TABLE "RPD1" ADD COLUMN IF NOT EXISTS "U_DocEntry" integer;
ALTER TABLE "RPD1" ADD COLUMN IF NOT EXISTS "U_ItemType" varchar(2);
ALTER TABLE "RPD1" ADD COLUMN IF NOT EXISTS "U_LineNum" integer;
-- The drafts' lines have the document lines' user fields too (the client keeps them on DRF1 as well).
ALTER TABLE "DRF1" ADD COLUMN IF NOT EXISTS "U_DocEntry" integer;
ALTER TABLE "DRF1" ADD COLUMN IF NOT EXISTS "U_ItemType" varchar(2);
ALTER TABLE "DRF1" ADD COLUMN IF NOT EXISTS "U_LineNum" integer;
CREATE OR REPLACE VIEW drf1 AS SELECT * FROM "DRF1";
-- Their lower-case views again, with these columns (the report names the tables without quotes).
CREATE OR REPLACE VIEW por1 AS SELECT * FROM "POR1";
CREATE OR REPLACE VIEW prq1 AS SELECT * FROM "PRQ1";
CREATE OR REPLACE VIEW pdn1 AS SELECT * FROM "PDN1";
CREATE OR REPLACE VIEW rpd1 AS SELECT * FROM "RPD1";

-- A new company's numbering series "Primary" of each document type, its object's default.
INSERT INTO "NNM1" ("Series", "SeriesName", "ObjectCode")
  SELECT (SELECT COALESCE(MAX("Series"), 0) FROM "NNM1") + ROW_NUMBER() OVER (ORDER BY v.n), 'Primary', v.code
  FROM (VALUES ('13', 1), ('14', 2), ('15', 3), ('16', 4), ('17', 5), ('18', 6), ('19', 7), ('20', 8), ('21', 9), ('22', 10),
    ('23', 11), ('59', 12), ('60', 13), ('67', 14), ('112', 15), ('163', 16), ('164', 17), ('165', 18), ('166', 19),
    ('540000006', 20), ('1250000001', 21), ('1470000113', 22), ('1250000025', 23)) v(code, n)
  WHERE NOT EXISTS (SELECT 1 FROM "NNM1" WHERE "ObjectCode" = v.code);
INSERT INTO "ONNM" ("ObjectCode", "DfltSeries") SELECT "ObjectCode", MIN("Series") FROM "NNM1" WHERE "SeriesName" = 'Primary' GROUP BY "ObjectCode"
  ON CONFLICT DO NOTHING;
-- The sales unit of measure of an item (the forecast screen shows it on its lines).
ALTER TABLE "OITM" ADD COLUMN IF NOT EXISTS "SalesUnit" varchar(100);
-- Whether a blanket agreement's own prices are used (the order recommendations read it with the agreements that fit a line).
ALTER TABLE "OOAT" ADD COLUMN IF NOT EXISTS "UseDiscnt" char(1) DEFAULT 'N';
-- A blanket agreement's number is a whole number, as the client keeps it.
DROP VIEW IF EXISTS ooat;
ALTER TABLE "OOAT" ALTER COLUMN "Number" TYPE integer USING NULLIF("Number"::text, '')::integer;
CREATE OR REPLACE VIEW ooat AS SELECT * FROM "OOAT";
-- An item's 64 properties (QryGroup1..QryGroup64, Y/N), which the item property filters of the selection screens test.
DO $$
BEGIN
  FOR i IN 1..64 LOOP
    EXECUTE format('ALTER TABLE "OITM" ADD COLUMN IF NOT EXISTS "QryGroup%s" char(1) DEFAULT ''N''', i);
  END LOOP;
END $$;
-- The client's batch numbers screen's document lines (its data source SBDR: item, quantity, created quantity, line, warehouse).
CREATE TABLE IF NOT EXISTS "SBDR" ("ItemCode" varchar(50), "DocQuan" numeric(19,6), "TotalCreat" numeric(19,6), "LineNum" integer, "WhseCode" varchar(8));
-- A batch's quantity per bin location (the pick order's bin allocation screen lists a batch's bins).
CREATE TABLE IF NOT EXISTS "OBBQ" ("AbsEntry" integer PRIMARY KEY, "ItemCode" varchar(50), "SnBMDAbs" integer, "BinAbs" integer, "OnHandQty" numeric(21,6), "WhsCode" varchar(8));
-- How an item's issues are chosen first: 0 by serial and batch numbers, 1 by bin locations.
ALTER TABLE "OITM" ADD COLUMN IF NOT EXISTS "IssuePriBy" smallint DEFAULT 0;
-- A user's own decimal and thousands separators (none: the company's, OADM).
ALTER TABLE "OUSR" ADD COLUMN IF NOT EXISTS "DecSep" varchar(1);
ALTER TABLE "OUSR" ADD COLUMN IF NOT EXISTS "ThousSep" varchar(1);
