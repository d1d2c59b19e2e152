/*
 * Works out which product variant and which program role the calling assembly is, from its file
 * name, then makes sure the SQLite database exists in a per-machine or per-user folder and hands
 * its path to DbHelper. The constructor runs in a fixed order: location and name first, then Oem,
 * which OemPrefix needs, then Usage, which every path property needs, then the database checks. An
 * unrecognised name or a missing database throws from the constructor. The remaining properties
 * rebuild file and folder paths from Oem and Usage on each read.
 */
using System;
using System.Reflection;
using System.IO;


namespace GarvaLor
{

    //定义数据库中的表结构
    public enum TableNames
    {
        LM_LOG,
        LOG_LOG,
        MAILPARAMS,
        PCINFO,
        PCTITLE,
        PRODUCTLIST,
        USERINFO,
        USERTITLE
    }

    //定义获取查询和哪些表相关
    public enum ENUM_QueryType
    {
        ProLiceces, //产品授权数量
        ProUsingStatus, //产品使用状态
        ProUsingDetails, //产品使用详情
        ProLicenceNotZero, //授权数量不为0的产品列表
        QueryLM_LOGDataCount, //数据库中 LM_LOG的数据数量

        QueryLastLogtime //(MAX(LM_LOG.LASTTIME))
    }

    // 程序类别
    public enum AssemblyUsage
    {
        kInvalid = -1,  // 无效值
        kServer = 0,    // 服务程序
        kClient,        // 系统管理工具程序
        kViwer          // 报表查询程序
    }

    // 公司类别
    public enum ProductOem
    {
        /// <summary>
        /// The constructor loops from GCAD up to but not including kLast, so a new product must sit
        /// before kLast and have a prefix in GetOemPrefix.
        /// </summary>
        kInvalid = -1,  // 无效值
        GCAD,           // CAD_Dalvera
        QUAVIREL,          // CAD_QUAVIREL
        IBSCAD,         // CAD_TELLERIO
        OBDEVIO,        // ObdeVio
        kLast           // 结束标记
    }

    // 日志类型
    public enum EventType
    {
        Invalide = -1,  // 无效值
        Start = 0,      //启动
        Exit,           //退出
        In,             //检入
        Out,            //检出
        TIMESTAMP       //时间戳
    }

    // 赋值结果 
    public enum ErrorStatus
    {
        eOk = 0,        // 赋值成功
        eNull,          // 空字符
        eBadFormat,     // 参数格式不匹配
        eInvalidType,   // 无效的字段格式
        eInvalidData,   // 无效的字段字符串
        eNoReadData,    // 无读取数据
        eInvalidParam   // 无效参数
    }

    // Oem环境基类
    public class CommonEnvironment
    {
        public CommonEnvironment()
        {
            // 初始化AssemblyLocation,AssemblyName,Oem三个字段
            // 不要使用GetEntryAssembly这种方式，因为对于容器中load的DLL来说这样获取到的是EXE进程本身而不是DLL
            Assembly assembly = Assembly.GetCallingAssembly();
            string fullPath = assembly.Location;
            // Splits at the last directory separator: the location keeps its trailing separator and
            // the name is just the file name.
            int nIndex = fullPath.LastIndexOf(Path.DirectorySeparatorChar);
            // Example: a location ending in \bin\app.exe gives an AssemblyLocation ending in \bin\
            // and an AssemblyName of app.exe.
            this.AssemblyLocation = fullPath.Substring(0, nIndex + 1);
            this.AssemblyName = fullPath.Remove(0, nIndex + 1);

            this.Oem = ProductOem.kInvalid;
            // Tries each product in enum order and keeps the first whose prefix starts the file
            // name; with no match Oem stays kInvalid and the check below throws.
            for (ProductOem eProduct = ProductOem.GCAD; eProduct != ProductOem.kLast; ++eProduct)
            {
                string szProduct = GetOemPrefix(eProduct);
                if (AssemblyName.Substring(0, szProduct.Length) == szProduct)
                {
                    this.Oem = eProduct;
                    break;
                }
            }

            // 初始化Usage字段
            // 目前默认服务和信息管理工具都是一起安装的，并且都是同一版本号
            this.Usage = AssemblyUsage.kInvalid;
            // The server and control file names both count as kServer; the comparison is exact and
            // case-sensitive, with the product prefix in front.
            if (AssemblyName == OemPrefix + c_szFixedServerName
                || AssemblyName == OemPrefix + c_szFixedControlName)
            {
                this.Usage = AssemblyUsage.kServer;
            }
            else if (AssemblyName == OemPrefix + c_szFixedClientName)
            {
                // The client file counts as kClient only when the server file sits in the same
                // folder; on its own it is treated as kViwer.
                if (File.Exists(this.AssemblyLocation + OemPrefix + c_szFixedServerName))
                    this.Usage = AssemblyUsage.kClient;
                else
                    this.Usage = AssemblyUsage.kViwer;
            }

            // 验证值
            if (Oem == ProductOem.kInvalid || Usage == AssemblyUsage.kInvalid)
            {
                throw new Exception("Invalide product type");
            }

            // 在用户文件夹下保存可重写数据
            if (!File.Exists(this.DatabaseFile))
            {
                // Server and client copy the database shipped beside the assembly into the
                // program-data folder only when that folder has none, so an existing database is
                // never overwritten.
                if (Usage == AssemblyUsage.kServer || Usage == AssemblyUsage.kClient)
                {
                    if (!File.Exists(DatabaseBackupFile))
                    {
                        throw new Exception("Backup database does not exist");
                    }
                    // 数据库驱动存放位置
                    // 创建过后文件会存在，再判断下可以不必再创建
                    this.ProgramFileLocation.EnsurePathExist();
                    File.Copy(this.DatabaseBackupFile, this.DatabaseFile);
                }
                else if (Usage == AssemblyUsage.kViwer)
                {
                    // 在报告器端获取默认数据位置
                }
            }
            // Checked again after the copy; the viewer copies nothing, so its database must
            // already be in its per-user folder.
            if (!File.Exists(this.DatabaseFile))
            {
                throw new Exception("Database initialization failed");
            }

            // The resolved path is published through DbHelper.DbPath.
            DbHelper.DbPath = DatabaseFile;
        }

        public string OemPrefix { get { return GetOemPrefix(this.Oem); } }

        public string OemFullName { get { return GetOemFullName(this.Oem); } }

        public string ConfigFile { get { return this.ProgramFileLocation + this.ConfigName; } }  // 设置文件，这个只有服务和Client端有，报告保留位置

        public string DatabaseFile { get { return this.ProgramFileLocation + this.DatabaseName; } } // 数据库文件

        public bool IsViwer { get { return (this.Usage == AssemblyUsage.kViwer); } }

        private const string c_szFixedServerName = "LicenseManager_Server.exe";
        private const string c_szFixedControlName = "LicenseManager_Control.exe";
        private const string c_szFixedClientName = "LicenseManager_Client.exe";

        /// <summary>
        /// Gives the prefix used to match file names and to name the program folder; for some
        /// products it differs from GetOemFullName, and kInvalid or kLast give an empty string.
        /// </summary>
        private string GetOemPrefix(ProductOem eProduct)
        {
            switch (eProduct)
            {
                case ProductOem.GCAD: return "Dalvera";
                case ProductOem.QUAVIREL: return "QUAVIREL";
                case ProductOem.IBSCAD: return "TELLERIO";
                case ProductOem.OBDEVIO: return "ObdeVio";
                default: return "";
            }
        }

        private string GetOemFullName(ProductOem eProduct)
        {
            switch (eProduct)
            {
                case ProductOem.GCAD: return "DalveraCAD";
                case ProductOem.QUAVIREL: return "QUAVIREL";
                case ProductOem.IBSCAD: return "IBSCAD";
                case ProductOem.OBDEVIO: return "ObdeVio";
                default: return "";
            }
        }

        private string DatabaseName { get { return "LMDB.sqlite"; } } // 数据库名
        private string ConfigName
        {
            get
            {
                // Example: a server's ConfigFile is the program folder plus Config.xml; kInvalid
                // gives an empty name, so ConfigFile is just the folder.
                if (Usage == AssemblyUsage.kServer)
                    return "Config.xml";
                else if (Usage == AssemblyUsage.kClient || Usage == AssemblyUsage.kViwer)
                    return "Settings.xml";
                return "";
            }
        }

        private string AssemblyName;

        private string AssemblyLocation;

        // 拷贝文件和读取文件相关
        private string ProductFolderName { get { return this.OemPrefix + "LMService"; } }

        private string ProgramFileLocation
        {
            get
            {
                // Viewer data goes under the current user's ApplicationData folder, server and
                // client data under CommonApplicationData; both paths end in a backslash so a file
                // name can be appended directly.
                if (Usage == AssemblyUsage.kViwer)
                {
                    return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + this.ProductFolderName + "\\";
                }
                else
                {
                    return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\" + ProductFolderName + "\\";
                }
            }
        }

        private string DatabaseBackupFile
        {
            get
            {
                // Only server and client have a database beside the assembly; any other usage gets
                // an empty string.
                if (Usage == AssemblyUsage.kServer || Usage == AssemblyUsage.kClient)
                    return AssemblyLocation + DatabaseName;
                return "";
            }
        }

        // 业务需求相关
        private AssemblyUsage Usage;
        public ProductOem Oem;
    }
}
