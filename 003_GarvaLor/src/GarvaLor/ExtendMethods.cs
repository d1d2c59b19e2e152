/*
 * Extension helpers for the chart code: timeline lookup and bulk file output, a serializer-based
 * deep copy, day boundaries of a DateTime and iteration over a non-generic Array. ChartDataForList
 * is one row of the chart list.
 */
using System;
using System.Collections.Generic;

using System.IO;
using System.Runtime.Serialization;


namespace GarvaLor
{
    public static class ExtendMethod
    {
        /// <summary>
        /// Returns the first timeline whose IsMatch succeeds, or null when none does. Null
        /// arguments act as wildcards.
        /// </summary>
        public static Timeline GetTimelineById(this List<Timeline> list, String userId,String pcId,String productName)
        {
            for(int i = 0; i < list.Count; i++)
            {
                if (list[i].IsMatch(userId, pcId, productName))
                {
                    return list[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The copy is made by writing obj to memory with DataContractSerializer and reading it
        /// back, so T must be serializable by that serializer.
        /// </summary>
        public static T DeepCopy<T>(this T obj)
        {
            object retval;
            using (MemoryStream ms = new MemoryStream())
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                //序列化成流
                serializer.WriteObject(ms, obj);
                ms.Seek(0, SeekOrigin.Begin);
                //反序列化成对象
                retval = serializer.ReadObject(ms);
                ms.Close();
            }
            return (T)retval;
        }

        public static DateTime GetTimeOfDayStart(this DateTime time)
        {
            // Both boundaries drop the time of day and use DateTimeKind.Unspecified. The end is
            // the following midnight.
            return new DateTime(time.Year, time.Month, time.Day);
        }
        public static DateTime GetTimeOfDayEnd(this DateTime time)
        {
            return (new DateTime(time.Year, time.Month, time.Day)).AddDays(1);
        }

        public static void ForEach(this Array array, Action<Object> action)
        {
            foreach (object item in array)
            {
                action(item);
            }
        }
        
        /// <summary>
        /// A null list is a no-op. Otherwise each timeline writes its own file under the same path.
        /// </summary>
        public static void SerializeToFile(this List<Timeline> timelines, String szPath)
        {
            if (timelines == null)
            {
                return;
            }
            foreach (Timeline tl in timelines)
            {
                tl.SerializeToFile(szPath);
            }
        }

    }

    /// <summary>
    /// ChartWindow中的ChartList中的元素        
    /// </summary>
    public class ChartDataForList
    {
        /// <summary>
        /// Date is left null until set.
        /// </summary>
        public ChartDataForList()
        {
            No = -1;
            Product = "";
            Usage = 0;
        }
        public int No { get; set; }
        public String Product { get; set; }
        public String Date { get; set; }
        
        public double Usage { get; set; }
    }
}
