/*
 * Extension that returns an item's index in an ObservableCollection.
 */
using System.Collections.ObjectModel;

namespace Charts
{
    public static class StaticMethod
    {
        /// <summary>
        /// 返回ObservableCollection中对象的序号
        /// </summary>
        public static int Find<T>(this ObservableCollection<T> col, object obj)
        {
            for (int i = 0; i < col.Count; i++)
            {
                if (col[i].Equals(obj))
                    return i;
            }
            // Unlike IndexOf, a missing item raises an exception instead of returning -1.
            throw new System.Exception("Find未找到指定对象");
        }
    }
}
