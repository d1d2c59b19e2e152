/*
 * Row type for BaseTable's generated SQL: five INFO text columns and a DELETED column stored as
 * INTEGER.
 */
namespace GarvaLor
{
    class USERINFO : BaseTable
    {
        public string INFO1 { get; set; }
        public string INFO2 { get; set; }
        public string INFO3 { get; set; }
        public string INFO4 { get; set; }
        public string INFO5 { get; set; }
        public short DELETED { get; set; }
    }
}
