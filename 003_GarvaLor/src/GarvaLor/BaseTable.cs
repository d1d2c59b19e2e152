/*
 * Maps the public properties of a derived class to one SQLite table row through reflection. The
 * constructor captures the concrete type's properties once. GetCreateTableStr, GetInsertRecordStr,
 * GetUpdateRecordStr and SelectSingleLineData all walk that same array by position, so the column
 * order of a table created from a class is the value order its inserts and reads assume. Values
 * leave as SQL literal text through SqlLiteral and come back as strings converted by S2Type, so
 * each supported type needs a matching pair there. Key and Prop attributes add column constraints
 * to the CREATE text, and SysDate wraps a DateTime whose text form is a short date.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Reflection;
using System.Data.SQLite;

namespace GarvaLor
{
    /// <summary>
    /// Base for the column attributes that GetCreateTableStr reads; the four flags are fixed at
    /// construction and only change the generated CREATE text.
    /// </summary>
    class RecordAttribute : Attribute
    {
        public RecordAttribute(bool isKey, bool notIsNull, bool autoIncrement, bool uniqueIndex)
        {
            IsKey = isKey;
            NotIsNull = notIsNull;
            AutoIncrement = autoIncrement;
            UniqueIndex = uniqueIndex;
        }

        public bool IsKey { get; }
        public bool NotIsNull { get; }
        public bool AutoIncrement { get; }
        public bool UniqueIndex { get; }

        /// <summary>
        /// Builds the constraint suffix that follows the column type, always in the order NOT NULL,
        /// PRIMARY KEY, AUTOINCREMENT, UNIQUE. For example, notIsNull and autoIncrement on a key
        /// gives " NOT NULL PRIMARY KEY AUTOINCREMENT".
        /// </summary>
        public string GetSqlStr()
        {
            StringBuilder strb = new StringBuilder();

            strb.AppendFormat("{0}{1}{2}{3}",
                NotIsNull ? " NOT NULL" : string.Empty,
                IsKey ? " PRIMARY KEY" : string.Empty,
                AutoIncrement ? " AUTOINCREMENT" : string.Empty,
                UniqueIndex ? " UNIQUE" : string.Empty
                );

            return strb.ToString();
        }
    }

    // true 为是，false为可以为null
    class KeyAttribute : RecordAttribute
    {
        /// <summary>
        /// Always sets IsKey, so the column gets PRIMARY KEY; the other three flags default to
        /// false.
        /// </summary>
        public KeyAttribute( bool notIsNull = false, bool autoIncrement = false, bool uniqueIndex = false) : base(true, notIsNull, autoIncrement, uniqueIndex)
        {
        }
    }

    class PropAttribute : RecordAttribute
    {
        /// <summary>
        /// Same flags without PRIMARY KEY, for ordinary columns that need NOT NULL, AUTOINCREMENT
        /// or UNIQUE.
        /// </summary>
        public PropAttribute(bool notIsNull = false, bool autoIncrement = false, bool uniqueIndex = false) : base(false, notIsNull, autoIncrement, uniqueIndex)
        {
        }
    } 

    public class BaseTable
    {
        /// <summary>
        /// GetType returns the derived class, so Props holds the public properties of the concrete
        /// table type, inherited ones included; Props itself is protected and so never becomes a
        /// column.
        /// </summary>
        protected BaseTable()
        {
            var type = this.GetType();
            Props = type.GetProperties();
        }

        protected PropertyInfo[] Props { get; set; }

        public string SqlType(Type type)
        {
            // Only int, short, long and int? map to INTEGER; every other type, including bool,
            // DateTime, enums and other nullable types such as long?, is declared TEXT.
            if (type == typeof(int) || type == typeof(short) || type == typeof(long) || type == typeof(int?) )
                return "INTEGER";

            return "TEXT";
        }

        /// <summary>
        /// Null becomes NULL, strings are quoted with each single quote doubled (it's gives
        /// 'it''s'), DateTime is quoted as yyyy-MM-dd HH:mm:ss, TimeSpan, SysDate and enums are
        /// quoted by their ToString, and anything else, numbers and bool included, is written
        /// unquoted; enums therefore go out by member name, which S2Enum parses back.
        /// </summary>
        public string SqlLiteral(object value)
        {
            if (value == null)
                return "NULL";
            else if (value is string)
                return "'" + ((string)value).Replace("'", "''") + "'";
            else if (value is DateTime)
                return "'" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss") + "'";
            else if (value is TimeSpan)
                return "'" + value.ToString() + "'";
            else if (value is SysDate)
                return "'" + value.ToString() + "'";
            else if (value.GetType().IsEnum)
                return "'" + value.ToString() + "'";
            else
                return value.ToString();
        }

        /// <summary>
        /// Convert.ToInt32 throws FormatException for empty or non-numeric text instead of
        /// returning a default.
        /// </summary>
        public int S2Int(string str)
        {
            return Convert.ToInt32(str);
        }

        /// <summary>
        /// TryParse followed by a throw turns a parse failure into a plain Exception that carries
        /// the offending text.
        /// </summary>
        public DateTime S2Time(string str)
        {
            var ret = DateTime.TryParse(str, out DateTime time);
            if (!ret)
                throw new Exception("String转DateTime失败，str:" + str);
            return time;
        }

        public TimeSpan S2Span(string str)
        {
            var ret = TimeSpan.TryParse(str, out TimeSpan span);
            if (!ret)
                throw new Exception("String转TimeSpan失败，str:" + str);
            return span;
        }

        /// <summary>
        /// Keeps whatever time the parsed text holds; text written by SysDate.ToString has only the
        /// date, so the result is at midnight.
        /// </summary>
        public SysDate S2Date(string str)
        {
            return new SysDate(S2Time(str));
        }

        /// <summary>
        /// Takes the member name that SqlLiteral wrote; Enum.Parse throws for a name the enum does
        /// not have.
        /// </summary>
        public object S2Enum(Type type, string str)
        {
            return Enum.Parse(type, str);
        }

        /// <summary>
        /// Reverses SqlLiteral. An empty string (a DB NULL) gives null for a nullable type; any type
        /// not listed is assigned back as the raw string.
        /// </summary>
        public object S2Type(Type type, string str)
        {
            Type underlying = Nullable.GetUnderlyingType(type);
            // Example: an int? column read as "7" recurses with int and yields 7.
            if (underlying != null)
                return str == string.Empty ? null : S2Type(underlying, str);
            if (type == typeof(int))
                return S2Int(str);
            else if (type == typeof(short) || type == typeof(long))
                return Convert.ChangeType(str, type);
            else if (type == typeof(bool))
                return str == "1" || str == bool.TrueString;
            else if (type == typeof(DateTime))
                return S2Time(str);
            else if (type == typeof(TimeSpan))
                return S2Span(str);
            else if (type == typeof(SysDate))
                return S2Date(str);
            else if (type.IsEnum)
                return S2Enum(type, str);
            return str;
        }

        //根据Props创建表
        public string GetCreateTableStr(string newTableName)
        {
            // Example for PRODUCTLIST: CREATE TABLE t(PRODUCT TEXT NOT NULL PRIMARY KEY,
            // PRODUCTCODE TEXT, PROGROUP TEXT, LICENCE INTEGER, THRESHOLD INTEGER, NOTICE INTEGER,
            // EMAIL TEXT, COMMENT TEXT).
            var strb = new StringBuilder();
            strb.AppendFormat("CREATE TABLE {0}(", newTableName);

            var sbInfos = new StringBuilder[Props.Length];
            for (int i = 0; i < Props.Length; i++)
            {
                var info = Props[i];
                var structName = info.Name;                 // 属性名
                var colDataType = SqlType(info.PropertyType);     //数据类型
                                                            //是否主键、自增等的信息
                var myAttr = Attribute.GetCustomAttribute(info, typeof(RecordAttribute)) as RecordAttribute;

                sbInfos[i] = new StringBuilder();
                // The last column closes the parenthesis instead of adding a comma separator; a
                // property without a RecordAttribute gets no constraint suffix.
                if (i == Props.Length - 1)
                    sbInfos[i].AppendFormat("{0} {1}{2})", structName, colDataType, myAttr == null ? string.Empty :  myAttr.GetSqlStr());
                else
                    sbInfos[i].AppendFormat("{0} {1}{2}, ", structName, colDataType, myAttr == null ? string.Empty : myAttr.GetSqlStr());

                strb.Append(sbInfos[i]);
            }

            return strb.ToString();
        }

        //读取单行数据，适合一千行数据以下的读取，大数据量先不考虑
        public ErrorStatus SelectSingleLineData(string DbPath, string targetTableName, int rowNum)
        {
            // Opens its own connection to the file at DbPath on each call; the using blocks
            // dispose the reader and connection on the early return as well.
            using (SQLiteConnection conn = new SQLiteConnection("data source = " + DbPath))
            {
                conn.Open();

                SQLiteCommand cmd = conn.CreateCommand();
                // rowNum is 1-based: rowNum 1 gives LIMIT 0,1, the first row, and rowNum 3 gives
                // LIMIT 2,1, skipping two rows.
                cmd.CommandText = string.Format("SELECT * from {0} LIMIT {1},1", targetTableName, rowNum - 1);

                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    // When no row exists at that offset, eNoReadData is returned and the
                    // properties keep their previous values.
                    if (reader.Read() == false)
                        return ErrorStatus.eNoReadData;

                    // Column i of SELECT * goes to Props[i], so this relies on the table's column
                    // order matching the class's property order, as it does for a table made by
                    // GetCreateTableStr from the same class.
                    for (int i = 0; i < Props.Length; i++)
                    {
                        var info = Props[i];
                        // A DB NULL comes back as DBNull, whose ToString is empty. S2Type turns an
                        // empty string into null for a nullable property; for an int or a DateTime
                        // property it throws.
                        object value = reader.GetValue(i);
                        value = S2Type(info.PropertyType, value.ToString());
                        // SetValue runs the property setters, so for LM_LOG assigning LOGTIME or
                        // EVENT recomputes their derived columns before those columns are read in
                        // turn.
                        info.SetValue(this, value, null);
                    }

                    reader.Close();
                }

                conn.Close();

                return ErrorStatus.eOk;
            }
        }

        //根据Props把数据插入到指定表里
        public string GetInsertRecordStr(string targetTableName)
        {
            var strb = new StringBuilder();
            // No column list is written, so the values must line up with the table's column order,
            // for example INSERT INTO t VALUES (NULL, 'abc', 3).
            strb.AppendFormat("INSERT INTO {0} VALUES (", targetTableName);
            var sbInfos = new StringBuilder[Props.Length];
            for (int i = 0; i < Props.Length; i++)
            {
                var info = Props[i];
                var value = SqlLiteral(info.GetValue(this, null));
                sbInfos[i] = new StringBuilder();

                if (i == Props.Length - 1)
                    sbInfos[i].AppendFormat("{0})", value);
                else
                    sbInfos[i].AppendFormat("{0}, ", value);

                strb.Append(sbInfos[i]);
            }

            return strb.ToString();
        }

        /// <summary>
        /// Every property, the key included, goes into SET; where is appended verbatim and left out
        /// when null, in which case the statement applies to every row.
        /// </summary>
        public string GetUpdateRecordStr(string targetTableName, string where = null)
        {
            var strb = new StringBuilder();
            strb.AppendFormat("UPDATE {0} SET ", targetTableName);
            var sbInfos = new StringBuilder[Props.Length];
            for (int i = 0; i < Props.Length; i++)
            {
                var info = Props[i];
                var value = SqlLiteral(info.GetValue(this, null));
                var name = info.Name;
                sbInfos[i] = new StringBuilder();

                if (i == Props.Length - 1)
                    sbInfos[i].AppendFormat("{0} = {1} ", name, value);
                else
                    sbInfos[i].AppendFormat("{0} = {1}, ", name, value);

                strb.Append(sbInfos[i]);
            }

            if (where != null)
                strb.AppendFormat("where {0}", where);


            return strb.ToString();
        }
    }

    /// <summary>
    /// ToString gives the short date of the current culture, which SqlLiteral stores and S2Date
    /// reads back through DateTime.TryParse, so a database round trip keeps only the date.
    /// </summary>
    public struct SysDate
    {
        public SysDate(DateTime time)
        {
            m_time = time;
        }

        public SysDate(int year, int month, int day)
        {
            // new DateTime throws for an impossible combination such as month 13 or day 31 in a
            // 30-day month.
            this.m_time = new DateTime(year, month, day);
        }

        public int Year { get { return m_time.Year; } }
        public int Month { get { return m_time.Month; } }
        public int Day { get { return m_time.Day; } }

        public override string ToString()
        {
            return m_time.ToShortDateString();
        }

        // 增加指定天数
        public DateTime AddDays(int iDays)
        {
            // Returns a DateTime, not a SysDate; adding 1 to the last day of a month rolls into
            // the next month.
            return m_time.AddDays(iDays);
        }

        public static SysDate Now
        {
            get { return new SysDate(DateTime.Now); }
        }

        private DateTime m_time;
    }
}
