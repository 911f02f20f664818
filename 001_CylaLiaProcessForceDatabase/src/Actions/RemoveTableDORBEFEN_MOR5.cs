/*
 * Copies link data out of the user table @DORBEFEN_MOR5 and then removes the table. It is an
 * install action that works on HANA and on SQL Server. Run does nothing if the table is missing.
 * Otherwise it runs four SQL batches in order inside one transaction: back up MOR5 and AMOR5 into
 * _OLD tables, copy MOR5 data into the Base/Related fields of document, journal and time lines,
 * re-point related references on adjusted backflush lines, then empty the tables and clear their
 * metadata. After the commit, RemoveMOR5Table deletes MOR5 itself through the DI API.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;
using System;
using System.Collections.Generic;
namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(4.4392, false)]
    class RemoveTableDORBEFEN_MOR5 : SetupCustomAction
    {
        /// <summary>
        /// Evaluated once, when the type is first initialized, so the connection's database type
        /// must be known before the class is touched. Every dialect choice below reads this value.
        /// </summary>
        static bool itIsHANA = ConnectionHolder.DbType == DatabaseType.HANA;

        /// <summary>
        /// Both checks return one row with a column CNT. Run tests it against 0, so the alias must
        /// stay "CNT".
        /// </summary>
        private const string checkIfMOR5existsHANA = @"SELECT COUNT(*) AS ""CNT"" FROM TABLES WHERE ""SCHEMA_NAME"" = CURRENT_SCHEMA AND ""TABLE_NAME"" = N'@DORBEFEN_MOR5'";
        private const string checkIfMOR5existsSQL = @"SELECT CASE WHEN OBJECT_ID(N'@DORBEFEN_MOR5', N'U') IS NOT NULL THEN 1 ELSE 0 END AS ""CNT""";

        #region new fields for Base Document and Linking Document using information from MOR5
        /// <summary>
        /// For goods issue ('60') and goods receipt ('59') lines, Base fields take the adjustment
        /// document if U_AdjustEntry&gt;0. Otherwise they take '-1'/NULL if U_BaseEntry&gt;0, else
        /// the pick document. Related fields take the MOR5 base document, or '-1'/NULL. Example:
        /// AdjustEntry=0, BaseEntry=12, BaseLine=3 gives Base '-1'/NULL/NULL and Related base
        /// type/12/3. The WHERE on a NULL target field makes a rerun skip rows already filled.
        /// </summary>
        private const string updateNewFields = @"
--update new fields for Base Document and Related Document using information from MOR5 
--Goods Issue
UPDATE T
SET T.""U_BaseType"" = (CASE
	WHEN mor5.""U_AdjustEntry"">0 
	THEN mor5.""U_AdjustType"" 
	ELSE (CASE WHEN mor5.""U_BaseEntry"">0 THEN '-1' ELSE mor5.""U_PickType"" END)
	END) 
, T.""U_BaseEntry"" = (CASE
	WHEN mor5.""U_AdjustEntry"">0 
	THEN mor5.""U_AdjustEntry"" 
	ELSE (CASE WHEN mor5.""U_BaseEntry"">0 THEN NULL ELSE mor5.""U_PickEntry"" END)
	END) 
, T.""U_BaseLine"" = (CASE
	WHEN mor5.""U_AdjustEntry"">0 
	THEN mor5.""U_AdjustLine"" 
	ELSE (CASE WHEN mor5.""U_BaseEntry"">0 THEN NULL ELSE mor5.""U_PickLine"" END)
	END) 

, T.""U_RelatedType"" = (CASE
	WHEN mor5.""U_BaseEntry"">0 
	THEN mor5.""U_BaseType"" 
	ELSE '-1' 
	END)
, T.""U_RelatedEntry"" = (CASE
	WHEN mor5.""U_BaseEntry"">0 
	THEN mor5.""U_BaseEntry"" 
	ELSE NULL
	END)
, T.""U_RelatedLine"" = (CASE
	WHEN mor5.""U_BaseEntry"">0 
	THEN mor5.""U_BaseLine"" 
	ELSE NULL
	END)

FROM ""IGE1"" T
JOIN ""@DORBEFEN_MOR5"" mor5
	ON T.""DocEntry"" = mor5.""U_OperEntry"" 
	AND T.""LineNum"" = mor5.""U_OperLine""
	AND mor5.""U_OperType"" = '60' 
WHERE
	T.""U_BaseType"" IS NULL
;

--Goods Receipt
UPDATE T
SET T.""U_BaseType"" = (CASE
	WHEN mor5.""U_AdjustEntry"">0 
	THEN mor5.""U_AdjustType"" 
	ELSE (CASE WHEN mor5.""U_BaseEntry"">0 THEN '-1' ELSE mor5.""U_PickType"" END)
	END) 
, T.""U_BaseEntry"" = (CASE
	WHEN mor5.""U_AdjustEntry"">0 
	THEN mor5.""U_AdjustEntry"" 
	ELSE (CASE WHEN mor5.""U_BaseEntry"">0 THEN NULL ELSE mor5.""U_PickEntry"" END)
	END) 
, T.""U_BaseLine"" = (CASE
	WHEN mor5.""U_AdjustEntry"">0 
	THEN mor5.""U_AdjustLine"" 
	ELSE (CASE WHEN mor5.""U_BaseEntry"">0 THEN NULL ELSE mor5.""U_PickLine"" END)
	END) 

, T.""U_RelatedType"" = (CASE
	WHEN mor5.""U_BaseEntry"">0 
	THEN mor5.""U_BaseType"" 
	ELSE '-1' 
	END)
, T.""U_RelatedEntry"" = (CASE
	WHEN mor5.""U_BaseEntry"">0 
	THEN mor5.""U_BaseEntry"" 
	ELSE NULL
	END)
, T.""U_RelatedLine"" = (CASE
	WHEN mor5.""U_BaseEntry"">0 
	THEN mor5.""U_BaseLine"" 
	ELSE NULL
	END)

FROM ""IGN1"" T
JOIN ""@DORBEFEN_MOR5"" mor5
	ON T.""DocEntry"" = mor5.""U_OperEntry"" 
	AND T.""LineNum"" = mor5.""U_OperLine""
	AND mor5.""U_OperType"" = '59' 
WHERE
	T.""U_BaseType"" IS NULL
;

--Non-inventory items
UPDATE T
SET T.""U_BaseType"" = (CASE
	WHEN mor5.""U_AdjustEntry"">0
	THEN mor5.""U_AdjustType""
	ELSE '-1'
	END)
, T.""U_BaseEntry"" = (CASE
	WHEN mor5.""U_AdjustEntry"">0
	THEN mor5.""U_AdjustEntry""
	ELSE NULL
	END)
, T.""U_BaseLine"" = (CASE
	WHEN mor5.""U_AdjustEntry"">0
	THEN T1.""Line_ID""
	ELSE NULL
	END)
, T.""U_RelatedType"" = (CASE
	WHEN mor5.""U_BaseEntry"">0
	THEN mor5.""U_BaseType""
	ELSE '-1'
	END)
, T.""U_RelatedEntry"" = (CASE
	WHEN mor5.""U_BaseEntry"">0
	THEN mor5.""U_BaseEntry""
	ELSE NULL
	END)
, T.""U_RelatedLine"" = (CASE
	WHEN mor5.""U_BaseEntry"">0
	THEN mor5.""U_BaseLine""
	ELSE NULL
	END)
FROM ""JDT1"" T
JOIN ""@DORBEFEN_MOR5"" mor5
	ON T.""TransId"" = mor5.""U_OperEntry""
	AND T.""U_MOREntry"" = mor5.""DocEntry""
	AND mor5.""U_OperType"" = '30'
LEFT JOIN ""JDT1"" T1
	ON  mor5.""U_AdjustEntry"" = T1.""TransId""
	AND mor5.""DocEntry"" = T1.""U_MOREntry""
	AND T.""U_LineNumRef"" = T1.""U_LineNumRef""
	AND (
		(T.""Debit""-T.""Credit"">0 AND T1.""Debit""-T1.""Credit""<0 )
		OR
		(T.""Debit""-T.""Credit""<0 AND T1.""Debit""-T1.""Credit"">0 )
		)
WHERE 1=1
	AND T.""U_BaseType"" IS NULL
;

--Time Bookings
UPDATE T
SET T.""U_RelatedType""	= mor5.""U_OperType""	
, T.""U_RelatedEntry""	= mor5.""U_OperEntry""	
, T.""U_RelatedLine""		= mor5.""U_OperLine""

FROM ""@DORBEFEN_OTR1"" T
JOIN ""@DORBEFEN_MOR5"" mor5
	ON T.""DocEntry"" = mor5.""U_TimeEntry"" 
	AND mor5.""U_ItemType"" = 'HR' 
	AND mor5.""U_OperType"" = '59' 
WHERE
	T.""U_RelatedType"" IS NULL
;

--Time Correction
UPDATE T
SET T.""U_RelatedType""	= -1 
, T.""U_RelatedEntry""	= NULL
, T.""U_RelatedLine""		= NULL

FROM ""@DORBEFEN_ATR1"" T
JOIN ""@DORBEFEN_MOR5"" mor5
	ON T.""DocEntry"" = mor5.""U_TimeEntry"" 
	AND mor5.""U_ItemType"" = 'HR' 
	AND mor5.""U_OperType"" = '59' 
WHERE
	T.""U_RelatedType"" IS NULL
;";

        /// <summary>
        /// On HANA the batch is embedded in a single-quoted literal for EXECUTE IMMEDIATE, so its
        /// quotes are doubled. The text must contain no braces, or String.Format fails.
        /// </summary>
        private string updateNewFieldsQuery = String.Format(itIsHANA ? updateNewFieldsIfExistsDORBEFEN_MOR5_HANA : updateNewFieldsIfExistsDORBEFEN_MOR5_SQL
                                              , itIsHANA ? updateNewFields.Replace("'","''") : updateNewFields
                                             );
        #endregion

        //Create old table for DORBEFEN_MOR5
        #region create DORBEFEN_MOR5_old if not exists and copy data from DORBEFEN_MOR5
        private string createTableDORBEFEN_MOR5_OLD = itIsHANA ? createTableDORBEFEN_MOR5_OLD_HANA : createTableDORBEFEN_MOR5_OLD_SQL;

        private static string createTableDORBEFEN_MOR5_OLD_HANA = @"
DO BEGIN
	DECLARE CNT INTEGER; 
	DECLARE sqlstr nvarchar(4000);
	
	sqlstr:='';
	CNT:=0;
	SELECT COUNT(*) INTO CNT FROM TABLES WHERE ""SCHEMA_NAME"" = CURRENT_SCHEMA AND ""TABLE_NAME"" = N'@DORBEFEN_MOR5';
	
	IF :CNT != 0 THEN
		
		sqlstr:='';
		CNT:= 0;
		SELECT COUNT(*) INTO CNT FROM TABLES WHERE ""SCHEMA_NAME"" = CURRENT_SCHEMA AND ""TABLE_NAME"" = N'@DORBEFEN_MOR5_OLD';
		
		IF :CNT != 0 THEN
			sqlstr := '
				INSERT INTO ""@DORBEFEN_MOR5_OLD"" 
				SELECT mor5.* 
				FROM ""@DORBEFEN_MOR5"" mor5 
				LEFT JOIN ""@DORBEFEN_MOR5_OLD"" mor5_old
					ON mor5.""DocEntry"" = mor5_old.""DocEntry"" 
					AND mor5.""LineId"" = mor5_old.""LineId"" 
				WHERE mor5_old.""DocEntry"" IS NULL
				' ; 
			EXECUTE IMMEDIATE  (:sqlstr); 
		ELSE 
			sqlstr := '
				CREATE COLUMN TABLE ""@DORBEFEN_MOR5_OLD"" AS (SELECT * FROM ""@DORBEFEN_MOR5"")
				';
			EXECUTE IMMEDIATE  (:sqlstr); 
		END IF;
		
		CNT:= 0;
		SELECT COUNT(*) INTO CNT FROM TABLES WHERE ""SCHEMA_NAME"" = CURRENT_SCHEMA AND ""TABLE_NAME"" = N'@DORBEFEN_AMOR5';		

		IF :CNT != 0 THEN 

			sqlstr:='';
			CNT:= 0;
			SELECT COUNT(*) INTO CNT FROM TABLES WHERE ""SCHEMA_NAME"" = CURRENT_SCHEMA AND ""TABLE_NAME"" = N'@DORBEFEN_AMOR5_OLD';		
			
			IF :CNT != 0 THEN 
				sqlstr := '
					INSERT INTO ""@DORBEFEN_AMOR5_OLD"" 
					SELECT mor5.* 
					FROM ""@DORBEFEN_AMOR5"" mor5 
					LEFT JOIN ""@DORBEFEN_AMOR5_OLD"" mor5_old
						ON mor5.""DocEntry"" = mor5_old.""DocEntry"" 
						AND mor5.""LineId"" = mor5_old.""LineId"" 
						AND mor5.""LogInst"" = mor5_old.""LogInst""
					WHERE mor5_old.""DocEntry"" IS NULL
					';		
				EXECUTE IMMEDIATE  (:sqlstr);  
			ELSE 
				sqlstr := '
					CREATE COLUMN TABLE ""@DORBEFEN_AMOR5_OLD"" AS (SELECT * FROM ""@DORBEFEN_AMOR5"")
					';
				EXECUTE IMMEDIATE  (:sqlstr); 
			END IF;

		END IF;		
		
	END IF; 
	
END;" ;

        /// <summary>
        /// SQL Server counterpart of the HANA backup, using OBJECT_ID checks and SELECT INTO to
        /// create a missing _OLD table.
        /// </summary>
        private static string createTableDORBEFEN_MOR5_OLD_SQL = @"
IF OBJECT_ID(N'@DORBEFEN_MOR5', N'U') IS NOT NULL
BEGIN

	IF OBJECT_ID(N'@DORBEFEN_MOR5_OLD', N'U') IS NOT NULL 
		INSERT INTO ""@DORBEFEN_MOR5_OLD"" 
		SELECT mor5.* 
		FROM ""@DORBEFEN_MOR5"" mor5 
		LEFT JOIN ""@DORBEFEN_MOR5_OLD"" mor5_old
			ON mor5.""DocEntry"" = mor5_old.""DocEntry"" 
			AND mor5.""LineId"" = mor5_old.""LineId"" 
		WHERE mor5_old.""DocEntry"" IS NULL
	ELSE 	
		SELECT * INTO ""@DORBEFEN_MOR5_OLD"" FROM ""@DORBEFEN_MOR5""
	
	IF OBJECT_ID(N'@DORBEFEN_AMOR5', N'U') IS NOT NULL
	BEGIN

		IF OBJECT_ID(N'@DORBEFEN_AMOR5_OLD', N'U') IS NOT NULL 
			INSERT INTO ""@DORBEFEN_AMOR5_OLD"" 
			SELECT mor5.* 
			FROM ""@DORBEFEN_AMOR5"" mor5 
			LEFT JOIN ""@DORBEFEN_AMOR5_OLD"" mor5_old
				ON mor5.""DocEntry"" = mor5_old.""DocEntry"" 
				AND mor5.""LineId"" = mor5_old.""LineId"" 
				AND mor5.""LogInst"" = mor5_old.""LogInst""
			WHERE mor5_old.""DocEntry"" IS NULL
		ELSE		
			SELECT * INTO ""@DORBEFEN_AMOR5_OLD"" FROM ""@DORBEFEN_AMOR5""

	END;
	
END;";
        #endregion

        //Update reference for for adjasted backflush document lines
        #region updateReferencesForAdjustedBacflushDocumentLines
        private static string updateReferencesForAdjustedBacflushDocumentLines = @"
--Adjustment for NonStock items
UPDATE jc1 
SET	  jc1.""U_RelatedType""	= gi.""ObjType"" 
	, jc1.""U_RelatedEntry""	= gi.""DocEntry""
	, jc1.""U_RelatedLine""	= gi.""LineNum"" 

FROM OJDT jc0
JOIN JDT1 jc1 ON jc0.""TransId""=jc1.""TransId""
LEFT JOIN JDT1 je1
		ON jc1.""U_BaseEntry""= je1.""TransId""
		AND jc1.""U_BaseLine"" = je1.""Line_ID""
JOIN IGE1 gi
	ON je1.""U_RelatedType""		= gi.""U_BaseType""	
	AND je1.""U_RelatedEntry""	= gi.""U_BaseEntry""	
	AND je1.""U_RelatedLine""		= gi.""U_BaseLine""	

WHERE 1=1 
	AND jc0.""U_TransType""='NonStock'
	AND jc1.""U_BaseType""='30'
;

--Goods Receipt(Adjustment for GI with backflush items)
UPDATE T1
SET T1.""U_RelatedType""	= COALESCE(R1.""ObjType""	, R2.""ObjType"")
	, T1.""U_RelatedEntry""	= COALESCE(R1.""DocEntry"", R2.""DocEntry""	)
	, T1.""U_RelatedLine""	= COALESCE(R1.""LineNum""	, R2.""LineNum"")

FROM OIGN T0
JOIN IGN1 T1 ON T0.""DocEntry""=T1.""DocEntry"" 
LEFT JOIN IGE1 B1
		ON T1.""U_BaseType""	= B1.""ObjType""
		AND T1.""U_BaseEntry""= B1.""DocEntry""
		AND T1.""U_BaseLine"" = B1.""LineNum""
LEFT JOIN IGN1 B2
		ON T1.""U_BaseType""	= B2.""ObjType""
		AND T1.""U_BaseEntry""= B2.""DocEntry""
		AND T1.""U_BaseLine"" = B2.""LineNum""
LEFT JOIN IGE1 R1
	ON COALESCE(B1.""U_RelatedType""	, B2.""U_RelatedType"")    = R1.""U_BaseType""	
	AND COALESCE(B1.""U_RelatedEntry"", B2.""U_RelatedEntry"")   = R1.""U_BaseEntry""	
	AND COALESCE(B1.""U_RelatedLine""	, B2.""U_RelatedLine"")    = R1.""U_BaseLine""	
LEFT JOIN IGN1 R2
	ON COALESCE(B1.""U_RelatedType""	, B2.""U_RelatedType"")    = R2.""U_BaseType""	
	AND COALESCE(B1.""U_RelatedEntry"", B2.""U_RelatedEntry"")   = R2.""U_BaseEntry""	
	AND COALESCE(B1.""U_RelatedLine""	, B2.""U_RelatedLine"")    = R2.""U_BaseLine""	

WHERE 1=1 
	AND COALESCE(T1.""U_DocEntry"",'') <> '' 
	AND(R1.""U_BaseEntry"" >0 OR R2.""U_BaseEntry"" >0)
;

--Goods Issue(Adjustment for GR with backflush items)
UPDATE T1
SET T1.""U_RelatedType""	= COALESCE(R1.""ObjType""	, R2.""ObjType"")
	, T1.""U_RelatedEntry""	= COALESCE(R1.""DocEntry"", R2.""DocEntry""	)
	, T1.""U_RelatedLine""	= COALESCE(R1.""LineNum""	, R2.""LineNum"")

FROM OIGE T0
JOIN IGE1 T1 ON T0.""DocEntry""=T1.""DocEntry"" 
LEFT JOIN IGE1 B1
		ON T1.""U_BaseType""	= B1.""ObjType""
		AND T1.""U_BaseEntry""= B1.""DocEntry""
		AND T1.""U_BaseLine"" = B1.""LineNum""
LEFT JOIN IGN1 B2
		ON T1.""U_BaseType""	= B2.""ObjType""
		AND T1.""U_BaseEntry""= B2.""DocEntry""
		AND T1.""U_BaseLine"" = B2.""LineNum""
LEFT JOIN IGE1 R1
	ON COALESCE(B1.""U_RelatedType""	, B2.""U_RelatedType"")    = R1.""U_BaseType""
	AND COALESCE(B1.""U_RelatedEntry"", B2.""U_RelatedEntry"")   = R1.""U_BaseEntry""	
	AND COALESCE(B1.""U_RelatedLine""	, B2.""U_RelatedLine"")    = R1.""U_BaseLine""	
LEFT JOIN IGN1 R2
	ON COALESCE(B1.""U_RelatedType""	, B2.""U_RelatedType"")    = R2.""U_BaseType""	
	AND COALESCE(B1.""U_RelatedEntry"", B2.""U_RelatedEntry"")   = R2.""U_BaseEntry""	
	AND COALESCE(B1.""U_RelatedLine""	, B2.""U_RelatedLine"")    = R2.""U_BaseLine""	

WHERE 1=1 
	AND COALESCE(T1.""U_DocEntry"",'') <> '' 
	AND(R1.""U_BaseEntry"" >0 OR R2.""U_BaseEntry"" >0)
;";
        /// <summary>
        /// This batch does not reference MOR5, so on HANA it only needs an anonymous block, with no
        /// existence check or quote escaping.
        /// </summary>
        private string updateReferencesForAdjustedBacflushDocumentLinesQuery = itIsHANA ? String.Format(@"DO BEGIN {0} END;", updateReferencesForAdjustedBacflushDocumentLines) : updateReferencesForAdjustedBacflushDocumentLines;
        #endregion

        #region Remove @DORBEFEN_MOR5 table
        /// <summary>
        /// Empties MOR5 and AMOR5 if they exist, runs the metadata cleanup inserted at {0}, then
        /// drops AMOR5. MOR5 is left as an empty table and is removed later by RemoveMOR5Table.
        /// </summary>
        private static string removeTableDORBEFEN_MOR5_HANA = @"
DO BEGIN
	DECLARE CNT_MOR INTEGER; 
	DECLARE CNT_AMOR INTEGER; 
	DECLARE sqlstr nvarchar(200);

	CNT_MOR:=0;
	SELECT COUNT(*) INTO CNT_MOR FROM TABLES WHERE ""SCHEMA_NAME"" = CURRENT_SCHEMA AND ""TABLE_NAME"" = N'@DORBEFEN_MOR5';
	
	CNT_AMOR:=0;
	SELECT COUNT(*) INTO CNT_AMOR FROM TABLES WHERE ""SCHEMA_NAME"" = CURRENT_SCHEMA AND ""TABLE_NAME"" = N'@DORBEFEN_AMOR5';

	IF :CNT_MOR != 0 THEN
		sqlstr := 'DELETE FROM ""@DORBEFEN_MOR5""';		
		EXECUTE IMMEDIATE  (:sqlstr);
	END IF;

	IF :CNT_AMOR != 0 THEN
		sqlstr := 'DELETE FROM ""@DORBEFEN_AMOR5""';		
		EXECUTE IMMEDIATE  (:sqlstr);
	END IF;

	{0}

	IF :CNT_AMOR != 0 THEN
		sqlstr := 'DROP TABLE ""@DORBEFEN_AMOR5""';		
		EXECUTE IMMEDIATE  (:sqlstr);
	END IF;
END;";

        private static string removeTableDORBEFEN_MOR5_SQL = @"
IF OBJECT_ID(N'@DORBEFEN_MOR5', N'U') IS NOT NULL DELETE FROM ""@DORBEFEN_MOR5"";
IF OBJECT_ID(N'@DORBEFEN_AMOR5', N'U') IS NOT NULL DELETE FROM ""@DORBEFEN_AMOR5"";

{0}

IF OBJECT_ID(N'@DORBEFEN_AMOR5', N'U') IS NOT NULL DROP TABLE ""@DORBEFEN_AMOR5"";
";
        /// <summary>
        /// Deletes the field definitions for both tables, the ManufacOrd form preference for
        /// 'Documents', and the UDO child-table link to MOR5. It also clears the object, log and
        /// archive settings in OUTB for MOR5.
        /// </summary>
        private static string removeTableDORBEFEN_MOR5_FromUDO = @"
DELETE FROM CUFD WHERE ""TableID"" IN (N'@DORBEFEN_AMOR5', N'@DORBEFEN_MOR5');
DELETE FROM CPRF WHERE ""FormID"" = N'DORBEFEN_ManufacOrd' AND ""ItemID"" = N'Documents';
DELETE FROM UDO1 WHERE ""Code""='DORBEFEN_ManufacOrd' and ""TableName"" ='DORBEFEN_MOR5';

UPDATE ""OUTB"" 
	SET ""UsedInObj""=NULL,
		""LogTable""=NULL,
		""Archivable""='N',
		""ArchivDate""=NULL
	WHERE
	""TableName""='DORBEFEN_MOR5';
";
        /// <summary>
        /// The metadata statements are spliced into the dialect template, so they run in the same
        /// batch and transaction as the deletes.
        /// </summary>
        private string removeTableDORBEFEN_MOR5Query = String.Format(itIsHANA ? removeTableDORBEFEN_MOR5_HANA : removeTableDORBEFEN_MOR5_SQL, removeTableDORBEFEN_MOR5_FromUDO);

        private static string updateNewFieldsIfExistsDORBEFEN_MOR5_SQL = @"
IF OBJECT_ID(N'@DORBEFEN_MOR5', N'U') IS NOT NULL
BEGIN

	{0}

END;";

        /// <summary>
        /// Declared NCLOB because the embedded update text is too long for a short NVARCHAR.
        /// Wrapping it in EXECUTE IMMEDIATE means statements that reference MOR5 are only run when
        /// the table exists.
        /// </summary>
        private static string updateNewFieldsIfExistsDORBEFEN_MOR5_HANA = @"
DO BEGIN
	DECLARE CNT INTEGER; 
	DECLARE sqlstr NCLOB;

	CNT:=0;
	SELECT COUNT(*) INTO CNT FROM TABLES WHERE ""SCHEMA_NAME"" = CURRENT_SCHEMA AND ""TABLE_NAME"" = N'@DORBEFEN_MOR5';
	
	IF :CNT != 0 THEN

		sqlstr := '
			DO BEGIN	

			{0}

			END;';

		EXECUTE IMMEDIATE  (:sqlstr);  

	END IF; 
END;";
        #endregion

        /// <summary>
        /// If MOR5 is missing, returns an empty Result at once, with no backup and no changes. Any
        /// failure is rethrown with the action name prefixed.
        /// </summary>
        public override Result Run(ProgressBarManager progressBar = null)
        {
            Result result = new Result();
            QueryManager queryManager = new QueryManager();

            queryManager.CommandText = itIsHANA ? checkIfMOR5existsHANA : checkIfMOR5existsSQL;
            using (var recordSet = queryManager.Execute(Token))
            {
                // The value is compared as returned by the recordset. Both dialect queries yield 0
                // or a positive count.
                if (recordSet.Fields.Item("CNT").Value == 0) return result;
            }

            // The order is required: backup, then copy link data from MOR5, then re-point
            // references using that data, and deletion last.
            List<string> queryList = new List<string> { createTableDORBEFEN_MOR5_OLD, updateNewFieldsQuery, updateReferencesForAdjustedBacflushDocumentLinesQuery, removeTableDORBEFEN_MOR5Query };

            try
            {
                // One transaction covers all four batches, so a failure in any of them leaves
                // every table, including the backups, unchanged after rollback.
                ConnectionHolder.StartTransaction(Token);

                foreach (string query in queryList)
                {
                    QueryManager qm = new QueryManager()
                    {
                        CommandText = query
                    };

                    // The recordsets are not read. They are disposed at once so each batch only
                    // runs for its side effects.
                    using (var recordSetTemp = qm.Execute(Token)) { }
                }

                ConnectionHolder.EndTransaction(Token, BoWfTransOpt.wf_Commit);

                // Runs after the commit, outside the transaction. If it fails, the catch finds no
                // open transaction, and the committed SQL changes stay in place.
                RemoveMOR5Table();

                return result;
            }
            catch (Exception ex)
            {
                // Rolls back only if a transaction is still open, which covers failures before the
                // commit.
                if (ConnectionHolder.InTransaction(Token))
                    ConnectionHolder.EndTransaction(Token, BoWfTransOpt.wf_RollBack);

                throw new Exception(String.Format("Action 'RemoveTableDORBEFEN_MOR5': {0}", ex.Message), ex);
            }

        }

        /// <summary>
        /// Removes MOR5 through the DI user-table API rather than by SQL. A missing table is
        /// silently accepted, and a failed removal is thrown with the company's last error text.
        /// </summary>
        private static void RemoveMOR5Table()
        {
            try
            {
                // Any reconnect failure is rethrown with only its message; the original exception
                // is not kept as the inner exception.
                ConnectionHolder.UIDIConnection.ReconnectDI();
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("Remove table error: {0}", ex.Message));
            }

            UserTablesMD userTableMD = ConnectionHolder.GetCompany().GetBusinessObject(BoObjectTypes.oUserTables);
            try
            {
                if (userTableMD.GetByKey("DORBEFEN_MOR5"))
                {
                    // A nonzero code from Remove means failure. GetLastErrorDescription is read
                    // right away so it still describes this call.
                    int result = userTableMD.Remove();
                    if (result != 0)
                        throw new Exception(String.Format("Remove table error: {0}", ConnectionHolder.GetCompany().GetLastErrorDescription()));
                }
            }
            finally
            {
                // Releases the COM business object on success and on failure alike.
                Memory.ReleaseComObject(userTableMD);
            }
        }
    }
}
