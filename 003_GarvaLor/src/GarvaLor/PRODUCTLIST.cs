/*
 * Row type for products; SetData fills only name, code and group, leaving licence count,
 * threshold, notice, email and comment unchanged.
 */
namespace GarvaLor
{
    class PRODUCTLIST : BaseTable
    {
        public void SetData(string productName, string productCode, string proGroup)
        {
            PRODUCT = productName;
            PRODUCTCODE = productCode;
            PROGROUP = proGroup;
        }

        /// <summary>
        /// Makes PRODUCT the key column, declared PRODUCT TEXT NOT NULL PRIMARY KEY.
        /// </summary>
        [KeyAttribute(true, false, false)]
        public string PRODUCT { get; set; }
        public string PRODUCTCODE { get; set; }
        public string PROGROUP { get; set; }
        public int LICENCE { get; set; }
        public int THRESHOLD { get; set; }
        public short NOTICE { get; set; }
        public string EMAIL { get; set; }
        public string COMMENT { get; set; }
    }
}
