/*
 * Builds a tree of times keyed by name. A PcTime holds a list of either UserTime or ProductTime,
 * and each of those holds either a list of the other kind or a double time as a leaf. The
 * constructor used decides which shape Value takes. Because Value is typed Object, readers must
 * test its runtime type before casting it.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace GarvaLor
{
    public class PcTime
    {
        public PcTime(string pcName, List<UserTime> userTimes)
        {
            this.PCName = pcName;
            this.Value = userTimes;
        }
        public PcTime(string pcName, List<ProductTime> productTimes)
        {
            this.PCName = pcName;
            this.Value = productTimes;
        }
        public string PCName { get; set; }
        /// <summary>
        /// Unlike the other two classes, this Value has a setter, so its contents can be replaced
        /// after construction.
        /// </summary>
        public Object Value { get; set; }
    }
    public class UserTime
    {
        public UserTime(string userName, List<ProductTime> productTimes)
        {
            this.UserName = userName;
            this.Value = productTimes;
        }
        /// <summary>
        /// This is the leaf form, where Value holds a boxed double instead of a nested list.
        /// </summary>
        public UserTime(string userName, double time)
        {
            this.UserName = userName;
            this.Value = time;
        }
        public string UserName { get; set; }
        public Object Value { get; }
    }
    public class ProductTime
    {
        public ProductTime(string productName, List<UserTime> userTimes)
        {
            this.ProductName = productName;
            this.Value = userTimes;
        }
        public ProductTime(string productName, double time)
        {
            this.ProductName = productName;
            this.Value = time;
        }
        public string ProductName { get; set; }
        /// <summary>
        /// This Value is get-only, so the list or double form that the constructor picks is fixed.
        /// </summary>
        public Object Value { get; }
    }
}
