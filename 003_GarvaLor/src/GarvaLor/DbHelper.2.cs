using System.Data.SQLite;

namespace GarvaLor
{
    public class DbHelper
    {
        /// <summary>
        /// Set by the CommonEnvironment constructor, and null until one has been built.
        /// </summary>
        public static string DbPath { get; set; } 
    }
}
