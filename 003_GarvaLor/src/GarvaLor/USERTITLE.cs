/*
 * Row type whose five TITLE properties become five TEXT columns, with no key, in BaseTable's
 * generated SQL.
 */
namespace GarvaLor
{
    class USERTITLE : BaseTable
    {
        //定义用户标题名称，默认为用户1~5；
        public string TITLE1 { get; set; }
        public string TITLE2 { get; set; }
        public string TITLE3 { get; set; }
        public string TITLE4 { get; set; }
        public string TITLE5 { get; set; }
    }
}
