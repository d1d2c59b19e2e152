/*
 * Stores and queries a SQLite log of product check-out and check-in events, a product table whose
 * LIKE patterns map raw product codes to product names and licence counts, and a one-row
 * statistics table. Every public method opens its own connection from DbPath, so DbPath must be
 * set and Init must have built the schema before the other methods run. The insert paths share one
 * sequence: read LASTDAY from LOG_LOG, resolve each product code through the PRODUCTLIST patterns,
 * then let an LM_LOG object build the INSERT text. Several reporting queries sum COUNTER per
 * user-PC and product over the rows after the latest Start event. Two helpers DES-encrypt and
 * decrypt strings with a fixed key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Reflection;
using Charts;

namespace GarvaLor
{
    /// <summary>
    /// 数据库辅助类
    /// </summary>
    public static class DbHelper
    {       /// <summary>
            /// 数据库路径
            /// Set by the CommonEnvironment constructor, and null until one has been built.
            /// </summary>
        public static String DbPath { get; set; }
        /// <summary>
        /// 加密秘钥
        /// </summary>
        public static String EncryptKey = "PKEY";

        /// <summary>
        /// 创建数据表
        /// </summary>
        public static void Init()
        {
            // Init always starts from an empty database: the existing file is removed, so every
            // table and all logged rows are lost each time it runs.
            if (File.Exists(DbPath)) File.Delete(DbPath);
            SQLiteConnection S_conn = new SQLiteConnection("data source = " + DbPath);
            S_conn.Open();
            SQLiteCommand SCmd = S_conn.CreateCommand();
            // Table creation and seeding share one transaction, so an exception anywhere before
            // Commit leaves none of the seed rows in place.
            using (SQLiteTransaction tran = S_conn.BeginTransaction())
            {


                Type TableNamesType = typeof(TableNames);
                String[] TableNamesList = TableNamesType.GetEnumNames();
                if (TableNamesList == null) throw new Exception("Tables枚举的反射信息获取异常");
                String strTableStructNameSpace = MethodBase.GetCurrentMethod().DeclaringType.Namespace;
                foreach (String typeName in TableNamesList)
                {
                    // Dropping first keeps the CREATE below from failing if a table of that name
                    // already exists.
                    SCmd.CommandText = "DROP TABLE IF EXISTS " + typeName;
                    SCmd.ExecuteNonQuery();
                    // Each TableNames member must also be a class of the same name in this
                    // namespace, with a public parameterless constructor, deriving from BaseTable;
                    // Type.GetType with throwOnError true throws when the class is absent, and the
                    // checks below throw for the other cases.
                    Type type = Type.GetType(strTableStructNameSpace + "." + typeName, true);
                    ConstructorInfo ci = type.GetConstructor(Type.EmptyTypes);
                    if ((ci == null) || (!ci.IsConstructor)) throw new Exception("获取表类型的构造函数失败");
                    BaseTable table = ci.Invoke(null) as BaseTable;
                    if (table == null) throw new Exception("调用构造函数失败");
                    // The table object builds its own CREATE TABLE text for the enum name passed
                    // in.
                    SCmd.CommandText = table.GetCreateTableStr(typeName);
                    SCmd.ExecuteNonQuery();
                }
                {
                    // One PRODUCTLIST object is reused for every seed row, each SetData refilling
                    // it before GetInsertRecordStr renders the next INSERT. The second argument is
                    // a LIKE pattern matched with ESCAPE '\' in GetProductNameByCode, so '\_' is a
                    // literal underscore and '%' any tail; for example 'A1\_%' matches 'A1_x' but
                    // not 'A12_x', which an unescaped '_' would accept.
                    PRODUCTLIST tb = new PRODUCTLIST();
                    String tbname = tb.GetType().Name;
                    tb.SetData("QUAVIREL LT", "QUAVIREL5\\_%", ProductOem.QUAVIREL.ToString());
                    SCmd.CommandText = tb.GetInsertRecordStr(tbname); SCmd.ExecuteNonQuery();
                    tb.SetData("QUAVIREL STD", "QUAVIREL2\\_%", ProductOem.QUAVIREL.ToString());
                    SCmd.CommandText = tb.GetInsertRecordStr(tbname); SCmd.ExecuteNonQuery();
                    tb.SetData("QUAVIREL PRO", "QUAVIREL1\\_%", ProductOem.QUAVIREL.ToString());
                    SCmd.CommandText = tb.GetInsertRecordStr(tbname); SCmd.ExecuteNonQuery();
                    tb.SetData("QUAVIREL Mechanical", "QUAVIREL22\\_%", ProductOem.QUAVIREL.ToString());
                    SCmd.CommandText = tb.GetInsertRecordStr(tbname); SCmd.ExecuteNonQuery();
                    tb.SetData("QUAVIREL Civil", "QUAVIREL21\\_%", ProductOem.QUAVIREL.ToString());
                    SCmd.CommandText = tb.GetInsertRecordStr(tbname); SCmd.ExecuteNonQuery();
                    tb.SetData("QUAVIREL Electrical PRO", "QUAVIREL25\\_%", ProductOem.QUAVIREL.ToString());
                    SCmd.CommandText = tb.GetInsertRecordStr(tbname); SCmd.ExecuteNonQuery();
                    tb.SetData("QUAVIREL Electrical LT", "QUAVIREL26\\_%", ProductOem.QUAVIREL.ToString());
                    SCmd.CommandText = tb.GetInsertRecordStr(tbname); SCmd.ExecuteNonQuery();
                    tb.SetData("QUAVIREL Arch", "QUAVIREL31\\_%", ProductOem.QUAVIREL.ToString());
                    SCmd.CommandText = tb.GetInsertRecordStr(tbname); SCmd.ExecuteNonQuery();
                    tb.SetData("QUAVIREL Arch PLUS", "QUAVIREL32\\_%", ProductOem.QUAVIREL.ToString());
                    SCmd.CommandText = tb.GetInsertRecordStr(tbname); SCmd.ExecuteNonQuery();
                    // Here '20__' after the literal underscore accepts '20' followed by exactly
                    // two characters of any kind, then another literal underscore and any tail.
                    tb.SetData("DalveraCAD PRO", "RENVEVEL1\\_20__\\_%", ProductOem.GCAD.ToString());
                    SCmd.CommandText = tb.GetInsertRecordStr(tbname); SCmd.ExecuteNonQuery();
                    tb.SetData("DalveraCAD STD", "RENVEVEL2\\_20__\\_%", ProductOem.GCAD.ToString());
                    SCmd.CommandText = tb.GetInsertRecordStr(tbname); SCmd.ExecuteNonQuery();
                    tb.SetData("DalveraCAD Mechanical", "RENVEVEL10\\_20__\\_%", ProductOem.GCAD.ToString());
                    SCmd.CommandText = tb.GetInsertRecordStr(tbname); SCmd.ExecuteNonQuery();
                    tb.SetData("TALNENEX PRO", "TALNENEX1\\_%", "TALNENEX");
                    SCmd.CommandText = tb.GetInsertRecordStr(tbname); SCmd.ExecuteNonQuery();
                    tb.SetData("TALNENEX STD", "TALNENEX2\\_%", "TALNENEX");
                    SCmd.CommandText = tb.GetInsertRecordStr(tbname); SCmd.ExecuteNonQuery();
                }

                {//初始化log表格单行数据
                    LOG_LOG tb = new LOG_LOG();
                    // The LOG_LOG row starts with both counters at zero and DateTime's default
                    // value (midnight, 1 January of year 1) for the day and time; GetLastDay later
                    // reads LASTDAY from this table for every LM_LOG insert.
                    tb.SetData(0 /*int lastcheck*/, 0/*int gathering*/, new SysDate(new DateTime())/*DateTime lastday*/, new DateTime().TimeOfDay);
                    SCmd.CommandText = tb.GetInsertRecordStr("LOG_LOG");
                    SCmd.ExecuteNonQuery();
                }
                tran.Commit();


            }


            S_conn.Close();

        }
        /// <summary>
        /// 按序将待插入数据表对象插入至数据库中
        /// </summary>
        /// <param name="dataList">输入参数</param>
        /// <returns>输出参数</returns>
        public static ErrorStatus InsertLogDataToLM(List<LM_LOG_Writer> dataList)
        {
           
            // One LM_LOG object is refilled by SetData for each item before its INSERT text is
            // rendered.
            LM_LOG tb = new LM_LOG();

            using (SQLiteConnection S_conn = new SQLiteConnection("data source = " + DbPath))
            {
                SQLiteCommand SCmd = S_conn.CreateCommand();
                S_conn.Open();
                // All items go into one transaction: if an insert throws, the transaction is
                // disposed without Commit and none of the batch is kept.
                using (SQLiteTransaction tran = S_conn.BeginTransaction())
                {
                    DateTime lastday;
                    // LASTDAY is read once and stamped on every row of the batch; an empty LOG_LOG
                    // makes the call return eNoReadData before anything is written.
                    ErrorStatus retErr = GetLastDay(SCmd, out lastday);
                    if (retErr != ErrorStatus.eOk) return retErr;
                    for (int i = 0; i < dataList.Count; i++)
                    {
                        LM_LOG_Writer item = dataList[i];
                        string productName;
                        // GetProductNameByCode replaces SCmd's text and clears its parameters,
                        // which is why the INSERT text is assigned afresh below.
                        retErr = GetProductNameByCode(SCmd, item.ProductCode, out productName);
                        // Items whose code matches no PRODUCTLIST pattern are skipped silently; a
                        // null or empty code is not a miss and is inserted with that same value as
                        // its product name.
                        if (retErr == ErrorStatus.eNoReadData)
                        {
                            continue;
                        }
                        tb.SetData(item, lastday, productName, null);
                        SCmd.CommandText = tb.GetInsertRecordStr("LM_LOG");
                        SCmd.ExecuteNonQuery();
                    }
                    tran.Commit();
                }
                S_conn.Close();

            }

            return ErrorStatus.eOk;
            
        }
        /// <summary>
        /// 插入 1条数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static ErrorStatus InsertLogDataToLM(LM_LOG_Writer data)
        {

            LM_LOG tb = new LM_LOG();

            using (SQLiteConnection S_conn = new SQLiteConnection("data source = " + DbPath))
            {

                SQLiteCommand SCmd = S_conn.CreateCommand();
                S_conn.Open();
   
                DateTime lastday;
                ErrorStatus retErr = GetLastDay(SCmd, out lastday);
                if (retErr != ErrorStatus.eOk) return retErr;

                string productName;
                retErr = GetProductNameByCode(SCmd, data.ProductCode, out productName);
                // Unlike the list overload there is no transaction, and an unmatched product code
                // returns eOk with nothing written rather than an error status.
                if (retErr == ErrorStatus.eNoReadData)
                {
                    return ErrorStatus.eOk;
                }

                tb.SetData(data, lastday, productName, null);
                SCmd.CommandText = tb.GetInsertRecordStr("LM_LOG");
                SCmd.ExecuteNonQuery();
                S_conn.Close();
            }
            return ErrorStatus.eOk;

        }

        /// <summary>
        /// Reads the EVENT text of the row with the highest LOGKEY and parses it into EventType; an
        /// empty LM_LOG gives eNoReadData with eType left Invalide, and text naming no EventType
        /// member makes Enum.Parse throw.
        /// </summary>
        public static ErrorStatus SelectLastETypeByLM(out EventType eType)
        {
            eType = EventType.Invalide;
            using (SQLiteConnection S_conn = new SQLiteConnection("data source = " + DbPath))
            {
                S_conn.Open();

                SQLiteCommand SCmd = S_conn.CreateCommand();
                SCmd.CommandText = "SELECT EVENT from LM_LOG ORDER BY LOGKEY DESC LIMIT 1";
                using (SQLiteDataReader sdr = SCmd.ExecuteReader())
                {

                    if (!sdr.Read()) return ErrorStatus.eNoReadData;
                    string val = sdr.GetString(0);

                    eType = (EventType)Enum.Parse(typeof(EventType), val);

                    sdr.Close();
                }
                S_conn.Close();
            }
            return ErrorStatus.eOk;
        }

        /// <summary>
        /// 自动签入
        /// </summary>
        public static ErrorStatus AutoCheckIn(DateTime timeAutoCheckIn)
        {
            using (SQLiteConnection S_conn = new SQLiteConnection("data source = " + DbPath))
            {
                S_conn.Open();
                SQLiteDataReader sdr;
                SQLiteCommand SCmd = S_conn.CreateCommand();
                Int32 logkey = 0;

                using (SQLiteTransaction tran = S_conn.BeginTransaction())
                {

                    // Finds the LOGKEY of the latest Start event; with none, logkey stays 0 and
                    // the sums below cover the whole log.
                    SCmd.CommandText = "select LOGKEY from LM_LOG where EVENT='Start' ORDER BY LOGKEY DESC LIMIT 1";
                    using (sdr = SCmd.ExecuteReader())
                    {
                        if (sdr.Read()) logkey = (int)sdr.GetInt64(0);
                        sdr.Close();
                    }

                    //所有的签入
                    SCmd.CommandText = string.Format("select PRODUCTCODE,USERID,PCID,sum(COUNTER) " +
                                                        "FROM LM_LOG WHERE LOGKEY>{0} group by USERPC,PRODUCTNAME", logkey.ToString());
                    // The query above sums COUNTER per USERPC and PRODUCTNAME over rows after that
                    // Start; in SQLite the ungrouped PRODUCTCODE, USERID and PCID values come from
                    // one row of each group.
                    List<LM_LOG_Writer> chekinList = new List<LM_LOG_Writer>();
                    using (sdr = SCmd.ExecuteReader())
                    {
                        // No rows means nothing to check in; returning here leaves the transaction
                        // uncommitted, but nothing has been written yet.
                        if (!sdr.Read()) return ErrorStatus.eOk;
                        do
                        {
                            // A positive sum N yields N identical In records for that user and
                            // product, all stamped with the time of day of timeAutoCheckIn; for a
                            // sum of 3 the same LM_LOG_Writer object is added three times, while
                            // sums of zero or below add nothing.
                            Int32 count = (int)sdr.GetInt64(3);
                            if (count > 0)
                            {
                                LM_LOG_Writer data = new LM_LOG_Writer(timeAutoCheckIn.TimeOfDay,
                                     EventType.In, sdr.GetString(0), sdr.GetString(1), sdr.GetString(2));
                                for (var i = 0; i < count; i++) chekinList.Add(data);
                            }
                        } while (sdr.Read());

                        sdr.Close();
                    }

                    if (!(chekinList.Count > 0)) return ErrorStatus.eOk;


                    LM_LOG tb = new LM_LOG();
                    DateTime lastday;
                    // As in InsertLogDataToLM, LASTDAY is read once for the whole batch and an
                    // empty LOG_LOG aborts before any insert.
                    ErrorStatus retErr = GetLastDay(SCmd, out lastday);
                    if (retErr != ErrorStatus.eOk) return retErr;
                    for (int i = 0; i < chekinList.Count; i++)
                    {
                        LM_LOG_Writer item = chekinList[i];
                        string productName;
                        retErr = GetProductNameByCode(SCmd, item.ProductCode, out productName);
                        if (retErr == ErrorStatus.eNoReadData)
                        {
                            continue;
                        }
                        // These rows carry the "AutoCheckIn" tag as SetData's fourth argument,
                        // which the other insert paths leave null.
                        tb.SetData(item, lastday, productName, "AutoCheckIn");
                        SCmd.CommandText = tb.GetInsertRecordStr("LM_LOG");
                        SCmd.ExecuteNonQuery();
                    }

                    // The generated In rows are committed together, so a failure part-way keeps
                    // none of them.
                    tran.Commit();
                }
                S_conn.Close();

            }

            return ErrorStatus.eOk;
        }
        /// <summary>
        /// 取得每个产品的原始数据，建议外部自己组织格式化
        /// </summary>
        /// <param name="oem">要查询的OEM</param>
        /// <param name="retData">查询出的原始数据，产品-[时间,数量]</param>
        /// <returns>执行结果</returns>
        public static ErrorStatus GetStepChartsData(ProductOem oem, out Dictionary<String, List<CLineData>> retData)
        {
            // kInvalid and kLast are rejected with retData set to null.
            if ((oem == ProductOem.kInvalid) || (oem == ProductOem.kLast))
            {
                retData = null;
                return ErrorStatus.eInvalidParam;
            }

            retData = new Dictionary<string, List<CLineData>>();


            SQLiteConnection S_conn = new SQLiteConnection("data source = " + DbPath);
            S_conn.Open();
            SQLiteCommand sqlCmd = new SQLiteCommand(S_conn);

            // Only products of the requested group with a non-zero LICENCE get a series; each
            // becomes a dictionary key with an empty list, and a repeated product name would make
            // Add throw.
            sqlCmd.CommandText = String.Format("select PRODUCT from {0} where LICENCE<>0 and PROGROUP = @oem",
                TableNames.PRODUCTLIST.ToString());
            sqlCmd.Parameters.AddWithValue("@oem", oem.ToString());
            SQLiteDataReader r = sqlCmd.ExecuteReader();
            while (r.Read())
            {
                string name = r.GetString(0);
                retData.Add(name, new List<CLineData>());
            }
            r.Close();
            //取warning的原始数据

            string str = "select LOGTIME,COUNTER from " + TableNames.LM_LOG.ToString() +
                           " where PRODUCTNAME = @productName";
            // Each product's log rows become a running total: COUNTER values 1, 1, -1 give points
            // 1, 2, 1 at their LOGTIMEs. No ORDER BY is given, so the points follow the order
            // SQLite returns the rows.
            foreach (KeyValuePair<string, List<CLineData>> pair in retData)
            {
                sqlCmd.CommandText = str;
                // Parameters are cleared before each product so only the current @productName is
                // bound.
                sqlCmd.Parameters.Clear();
                sqlCmd.Parameters.AddWithValue("@productName", pair.Key);
                r = sqlCmd.ExecuteReader();
                int amount = 0;
                while (r.Read())
                {
                    DateTime logTime = r.GetDateTime(0);
                    short increase = r.GetInt16(1);
                    amount += increase;
                    pair.Value.Add(new CLineData(logTime, amount));
                }
                r.Close();
            }

            S_conn.Close();
            return ErrorStatus.eOk;


        }
        /// <summary>
        /// BG线程统计后更新LOG定时统计表
        /// </summary>
        /// <param name="writer"></param>
        /// <returns></returns>
        public static ErrorStatus UpdateLogDataToLOG(LOG_LOG_Writer writer)
        {
          

            LOG_LOG tb = new LOG_LOG();
            Int32 logKeyMax;
            using (SQLiteConnection S_conn = new SQLiteConnection("data source = " + DbPath))
            {
                S_conn.Open();
                SQLiteCommand SCmd = S_conn.CreateCommand();
                // The highest LM_LOG key, or 0 for an empty log, is passed along with the writer's
                // values into the LOG_LOG object.
                SCmd.CommandText = "SELECT LOGKEY from LM_LOG ORDER BY LOGKEY DESC LIMIT 1";
                using (SQLiteDataReader sdr = SCmd.ExecuteReader())
                {
                    if (sdr.Read()) logKeyMax = sdr.GetInt32(0);
                    else logKeyMax = 0;
                    sdr.Close();
                }
                tb.SetData(writer, logKeyMax);
                // GetUpdateRecordStr receives null as its second argument; the statement targets
                // LOG_LOG, the table whose row Init seeds.
                SCmd.CommandText = tb.GetUpdateRecordStr(TableNames.LOG_LOG.ToString(), null);

                SCmd.ExecuteNonQuery();
                S_conn.Close();

            }


            return ErrorStatus.eOk;
        }
        /// <summary>
        /// 按键查询单行数据
        /// </summary>
        /// <param name="tableObj"></param>
        /// <returns></returns>
        public static ErrorStatus SelectDataByLOG(out LOG_LOG tableObj)
        {
            tableObj = null;
            LOG_LOG obj = new LOG_LOG();
            // Loads the LOG_LOG row through BaseTable.SelectSingleLineData with key 0; on any
            // status other than eOk, tableObj stays null and that status is passed back.
            ErrorStatus retErr = obj.SelectSingleLineData(DbPath, TableNames.LOG_LOG.ToString(), 0);
            if (retErr != ErrorStatus.eOk) return retErr;
            tableObj = obj;
            return ErrorStatus.eOk;
        }
        /// <summary>
        /// 更新权限设置
        /// </summary>
        /// <param name="strKey">更新的产品</param>
        /// <param name="strValue">设定的值</param>
        /// <param name="iColumnIndex">列索引(1, 'licence');(2, 'comment)</param>
        public static ErrorStatus UpdateProductLicences(String strKey, String strValue, Int32 iColumnIndex)
        {
            using (SQLiteConnection S_conn = new SQLiteConnection("data source = " + DbPath))
            {
                S_conn.Open();
                SQLiteCommand SCmd = S_conn.CreateCommand();
                // Column index 1 updates licence; every other index, not only 2, updates comment.
                if (iColumnIndex == 1)
                    SCmd.CommandText = "UPDATE productlist SET licence=@value WHERE product = @key";
                else
                    SCmd.CommandText = "UPDATE productlist SET comment=@value WHERE product = @key";
                // A null key or value is bound as an empty string; SQLite matches the lower-case
                // table and column names case-insensitively.
                SCmd.Parameters.AddWithValue("@value", strValue ?? String.Empty);
                SCmd.Parameters.AddWithValue("@key", strKey ?? String.Empty);
                int effectLine = 0;
                try
                {
                    effectLine = SCmd.ExecuteNonQuery();
                    S_conn.Close();


                }
                catch (Exception e)
                {
                    // A failing statement is logged with its stack trace and reported as
                    // eInvalidData instead of throwing.
                    LogHelper.WriteLog(e.Message + "\r\nStackTrace:\r\n" + e.StackTrace);
                    return ErrorStatus.eInvalidData;
                }
                // Exactly one updated row counts as success; an unknown product (zero rows) or a
                // name shared by several rows both give eInvalidData.
                if (effectLine == 1)
                {
                    return ErrorStatus.eOk;
                }
                else
                {
                    return ErrorStatus.eInvalidData;
                }

            }
        }

        /// <summary>
        /// 查询授权
        /// </summary>
        /// <param name="productName"></param>
        /// <param name="licence">输出参数</param>
        /// <returns></returns>
        public static ErrorStatus SelectProductLicences(String productName, out Int32 licence)
        {
            licence = 0;

            using (SQLiteConnection S_conn = new SQLiteConnection("data source = " + DbPath))
            {
                S_conn.Open();
                SQLiteCommand SCmd = S_conn.CreateCommand();
                SCmd.CommandText = "SELECT LICENCE from PRODUCTLIST where PRODUCT=@productName";
                SCmd.Parameters.AddWithValue("@productName", productName ?? String.Empty);
                using (SQLiteDataReader sdr = SCmd.ExecuteReader())
                {

                    // An unknown product gives eNoReadData with licence left at 0, so callers must
                    // check the status to tell a missing product from a zero licence.
                    if (!sdr.Read()) return ErrorStatus.eNoReadData;
                    licence = (int)sdr.GetInt64(0);
                    sdr.Close();
                }
                S_conn.Close();

            }

            return ErrorStatus.eOk;
        }

        /// <summary>
        /// 查询指定类型的表数据
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="eQueryType"></param>
        public static ErrorStatus QueryDataByQueryType(out DataTable dt, ENUM_QueryType eQueryType, ProductOem eGp = ProductOem.kInvalid, String szUserpc = "", String szProName = "")
        {
            // dt is created first, so callers get a DataTable even when eInvalidData is returned.
            dt = new DataTable();
            using (SQLiteConnection S_conn = new SQLiteConnection("data source = " + DbPath))
            {

                S_conn.Open();
                SQLiteCommand SCmd = S_conn.CreateCommand();
                switch (eQueryType)
                {
                    case ENUM_QueryType.ProLiceces:
                        // Only this case uses eGp, and its name, including the default kInvalid,
                        // is formatted into the filter.
                        SCmd.CommandText = string.Format("SELECT product as 'ProductName',licence as 'Maximum',comment as 'Comment'" +
                            "FROM productlist WHERE progroup = '{0}'", eGp.ToString());
                        break;
                    case ENUM_QueryType.ProUsingStatus:
                        // LIMIT x,-1 skips the first x rows, x being the highest LOGKEY of a Start
                        // event, and keeps the rest. Per user-PC and product the COUNTER sum is
                        // taken with negative sums dropped; sum(using/using) then counts groups
                        // with a non-zero sum, since integer division gives 1 and 0/0 gives NULL
                        // in SQLite. Sums 2, 1 and 0 give Using 2, and ifnull turns an all-NULL
                        // result into '0'. Maximum comes from PRODUCTLIST only when that licence
                        // is above zero.
                        SCmd.CommandText = @"SELECT productname AS 'ProductName', ifnull(sum([using]/[using]),'0') AS 'Using',licence AS 'Maximum'
							FROM (SELECT productname,sum(counter) AS 'using',
							(SELECT licence FROM productlist WHERE licence > 0 AND product = productname) AS 'licence'
							FROM (SELECT * FROM lm_log LIMIT (SELECT max(logkey) FROM lm_log WHERE event = 'Start'),-1) GROUP BY userpc,productname HAVING sum(counter) >= 0 AND productname != '') GROUP BY productname;";
                        break;
                    case ENUM_QueryType.ProUsingDetails:
                        // Covers the whole log, not just rows after the latest Start: each user-PC
                        // and product pair with a positive COUNTER sum is listed, Status is
                        // 'Using' only when the EVENT value SQLite picks for the group is 'Out'
                        // and NULL otherwise, and UsageTime is the constant '0'.
                        SCmd.CommandText = @"SELECT userpc AS 'User',productname AS 'ProductName', case event WHEN 'Out' THEN 'Using' END AS 'Status',logtime AS 'StartDate','0' AS 'UsageTime' FROM lm_log GROUP BY userpc,productname HAVING sum(counter)>0;";
                        break;
                    case ENUM_QueryType.ProLicenceNotZero:
                        SCmd.CommandText = @"SELECT product AS 'ProductName','0' AS 'Using',licence as 'Maximum' FROM productlist WHERE licence > 0";
                        break;
                    case ENUM_QueryType.QueryLM_LOGDataCount:
                        SCmd.CommandText = @"SELECT count(*) FROM lm_log";
                        break;
                    case ENUM_QueryType.QueryLastLogtime:
                        // Within the rows after the latest Start, the pair's Out rows are sorted
                        // newest first and the row at offset N-1 is taken, N being the pair's
                        // COUNTER sum in that same range; with N = 2 this returns the
                        // second-newest Out time.
                        SCmd.CommandText = @"SELECT logtime FROM (SELECT * FROM lm_log LIMIT (SELECT max(logkey) FROM lm_log WHERE event = 'Start'),-1) WHERE userpc = @userpc AND productname = @proname AND event = 'Out' ORDER BY logtime DESC LIMIT (SELECT sum(counter) AS 'N' FROM (SELECT * FROM lm_log LIMIT (SELECT max(logkey) FROM lm_log WHERE event = 'Start'),-1) 
				WHERE userpc = @userpc and productname = @proname 
				GROUP BY userpc,productname)-1,1;";
                        // Only this case binds parameters; null arguments are bound as empty
                        // strings.
                        SCmd.Parameters.AddWithValue("@userpc", szUserpc ?? String.Empty);
                        SCmd.Parameters.AddWithValue("@proname", szProName ?? String.Empty);
                        break;

                }

                SQLiteDataAdapter adapter = new SQLiteDataAdapter(SCmd);
                try
                {
                    adapter.Fill(dt);
                    S_conn.Close();
                }
                catch (Exception e)
                {
                    // The SQL text is logged with the exception so the failing query can be
                    // identified.
                    LogHelper.WriteLog(e.Message + "\r\nStackTrace:\r\n" + e.StackTrace + "\r\n" + SCmd.CommandText);
                    return ErrorStatus.eInvalidData;
                }

            }
            return ErrorStatus.eOk;
        }
        /// <summary>
        /// DES加密
        /// </summary>
        /// <param name="str">待加密的字符串</param>
        /// <returns></returns>
        public static string Encrypt(string str)
        {
            DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
            // EncryptKey's UTF-16 bytes serve as both DES key and IV; four characters give the
            // eight bytes DES needs, and a key of another length is rejected by the provider.
            byte[] key = Encoding.Unicode.GetBytes(EncryptKey);
            byte[] data = Encoding.Unicode.GetBytes(str);
            MemoryStream MStream = new MemoryStream();
            CryptoStream CStream = new CryptoStream(MStream, provider.CreateEncryptor(key, key), CryptoStreamMode.Write);
            CStream.Write(data, 0, data.Length);
            CStream.FlushFinalBlock();
            // The plaintext was taken as UTF-16 bytes, which Decrypt reverses, and the ciphertext
            // is returned as Base64.
            return Convert.ToBase64String(MStream.ToArray());
        }

        /// <summary>
        /// DES解密
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string Decrypt(string str)
        {
            DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
            byte[] key = Encoding.Unicode.GetBytes(EncryptKey);
            // Input must be Base64 produced by Encrypt with the same EncryptKey; bad Base64 throws
            // FormatException, and a wrong key or altered data generally fails at FlushFinalBlock
            // with a CryptographicException.
            byte[] data = Convert.FromBase64String(str);
            MemoryStream MStream = new MemoryStream();
            CryptoStream CStream = new CryptoStream(MStream, provider.CreateDecryptor(key, key), CryptoStreamMode.Write);
            CStream.Write(data, 0, data.Length);
            CStream.FlushFinalBlock();
            return Encoding.Unicode.GetString(MStream.ToArray());
        }

        /// <summary>
        /// Resolves a raw product code to a PRODUCTLIST product name with the caller's command, so
        /// it runs inside the caller's connection and transaction.
        /// </summary>
        private static ErrorStatus GetProductNameByCode(SQLiteCommand SCmd, String productCode, out string productName)
        {
            // A null or empty code is passed through unchanged as the name with eOk, so callers
            // insert such rows instead of skipping them.
            if ((productCode == null) || (productCode == String.Empty))
            {
                productName = productCode; return ErrorStatus.eOk;
            }
            productName = String.Empty;
            // The pattern lives in the table: the bound code is the LIKE subject and each row's
            // PRODUCTCODE is the pattern, with '\' escaping '_' and '%', and SQLite's LIKE
            // ignoring ASCII case. If several patterns match, the first row the reader returns
            // wins, as there is no ORDER BY.
            SCmd.CommandText = @"SELECT PRODUCT FROM PRODUCTLIST WHERE @productCode like PRODUCTCODE ESCAPE '\'";
            SCmd.Parameters.Clear();
            SCmd.Parameters.AddWithValue("@productCode", productCode);
            try
            {
                using (SQLiteDataReader sdr = SCmd.ExecuteReader())
                {

                    if (!sdr.Read()) return ErrorStatus.eNoReadData;
                    productName = sdr.GetString(0);
                    return ErrorStatus.eOk;
                }
            }
            finally
            {
                // Clearing in finally leaves the shared command free of this parameter even when
                // the reader throws, since callers reuse it for INSERT text.
                SCmd.Parameters.Clear();
            }
        }


        private static ErrorStatus GetLastDay(SQLiteCommand SCmd, out DateTime time)
        {
            // time stays DateTime's default when LOG_LOG has no row.
            time = new DateTime();
            SCmd.CommandText = "SELECT LASTDAY FROM LOG_LOG";
            using (SQLiteDataReader sdr = SCmd.ExecuteReader())
            {

                if (!sdr.Read()) return ErrorStatus.eNoReadData;
                // LASTDAY is read as text and parsed with the current culture's rules, so text
                // DateTime.Parse cannot read throws rather than returning a status.
                String str = sdr.GetString(0);
                time = DateTime.Parse(str);
                return ErrorStatus.eOk;
            }
        }

    }
}
