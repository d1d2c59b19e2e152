/*
 * Declares an empty class whose only member is a constructor that does nothing.
 */
using System.Data.SQLite;

namespace GarvaLor
{
    public class TimeFrame
    {
        public TimeFrame()
        {

        }
    }
}
