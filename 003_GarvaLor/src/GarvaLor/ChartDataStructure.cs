/*
 * Models product usage as timelines of step-change nodes and supplies the arithmetic the charts
 * run on. In each node, Counter is the change at that moment and Sum is the level that holds until
 * the next node. AddNode keeps that relation, Normalize brackets the list with sentinel head and
 * tail nodes, and MergeBy combines two normalized lines point by point. GetCounterByTime and
 * GetUsageTime read levels back out, while ProUsageTrend and TimeStamp_Counter carry finished
 * per-product series.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;
using System.Windows;


namespace GarvaLor
{
    //标准的图表数据集合
    public class ProUsageTrend
    {
        public ProUsageTrend(String productName, List<TimeStamp_Counter> trend)
        {
            ProductName = productName;
            Trend = trend;
        }
        public String ProductName { get; set; }
        public List<TimeStamp_Counter> Trend { get; set; }
    }

    //直方图属性
    public struct TimeStamp_Counter
    { 
        //时间
        public DateTime Time { get; set; }
        //计数
        public Int32 Counter { get; set; }
        public TimeStamp_Counter(DateTime time, Int32 counter)
        {
            Time = time;
            Counter = counter;
        }
    }

    [Serializable]
    public class Timeline
    {
        public Timeline(String userId, String pcId, String productName)
        {
            UserId = userId;
            PcId = pcId;
            ProductName = productName;
            NodeList = new List<Node>();
        }
        //Id
        public String UserId { get; set; }
        public String PcId { get; set; }
        public String ProductName { get; set; }

        //节点序列
        public List<Node> NodeList { get; }

        /// <summary>
        /// 序列化到文件
        /// </summary>
        /// <param name="szPath"></param>
        public void SerializeToFile(String szPath)
        {
            // The file name is appended to EnsurePathExist's result with no separator added. An
            // empty result skips writing.
            szPath = PublicMethods.EnsurePathExist(szPath);
            if (szPath.Length > 0)
            {
                // Each node becomes a line of Counter, Time, Sum and Type, and an existing file of
                // the same name is overwritten.
                using (StreamWriter sw = new StreamWriter(szPath + UserId + "_" + PcId + "_" + ProductName + ".txt"))
                {
                    foreach (Node node in NodeList)
                    {
                        String szLine = String.Format(
                            "{0},  {1},  {2},  {3}", node.Counter, node.Time, node.Sum, node.Type.ToString());
                        sw.WriteLine(szLine);
                    }
                }
            }
        }

        /// <summary>
        /// A null argument acts as a wildcard, so IsMatch(null, null, name) matches every timeline
        /// of that product; the comparisons are ordinal.
        /// </summary>
        public bool IsMatch(String userId,String pcId,String productName)
        {
            if (userId != null && !userId.Equals(UserId)) return false;
            if (pcId != null && !pcId.Equals(PcId)) return false;
            if (productName != null && !productName.Equals(ProductName)) return false;
            return true;
        }
        
        private static readonly DateTime c_timeNormalHead = new DateTime(1900, 1, 1);
        private static readonly DateTime c_timeNormalTail = new DateTime(2500, 1, 1);

        //规范化的时间头
        private void NormalizeHead()
        {
            // A node already at the head time is relabelled instead of duplicated. Otherwise a
            // zero node is inserted, since the level before any record is 0.
            if (NodeList.Count > 0 && NodeList.First().Time == c_timeNormalHead)
            {
                //修改
                NodeList.First().Type = Node.NodeType.kStart;
            }
            else
            {
                //插入
                Node node = new Node(c_timeNormalHead, 0, Node.NodeType.kStart);
                NodeList.Insert(0, node);
            }
        }
        //规范化的时间尾
        private void NormalizeTail()
        {
            if (NodeList.Count > 0 && NodeList.Last().Time == c_timeNormalTail)
            {
                //修改
                NodeList.Last().Type = Node.NodeType.kEnd;
            }
            else
            {
                //插入
                Node node = new Node(c_timeNormalTail, 0, Node.NodeType.kEnd);
                NodeList.Add(node);
            }
        }
        /// <summary>
        /// 规范化Timeline
        /// </summary>
        /// <param name="bPrimitive">true:按Volume控制求并发   false:只规范化头尾节点</param>
        public void Normalize(Boolean bPrimitive)
        {
            NormalizeHead();
            NormalizeTail();
            
            // With bPrimitive, every level is capped at 1. The excess comes off this node's Sum
            // and Counter and is added to the next node's Counter so the changes stay consistent.
            // Example: sums 0, 2, 0 with counters 0, 2, -2 become sums 0, 1, 0 with counters 0, 1,
            // -1.
            if (bPrimitive)
            {//按Volume控制求并发
                for (int index = 0; index < NodeList.Count; index++)
                {
                    Node node = NodeList[index];
                    if (node.Sum > 1)
                    {//置换 呈现指定Volume值以下的并发数  (总和>Volume的，置为Volume)
                        double remainder = node.Sum - 1; //等于总和-Volume
                        node.Sum -= remainder;
                        node.Counter -= remainder;

                        if (index + 1 < NodeList.Count)
                        {
                            Node lastNode = NodeList[index + 1];
                            lastNode.Counter += remainder;

                            if (lastNode.Counter == 0)
                            {
                                NodeList.RemoveAt(index + 1);
                            }
                        }
                        // A node ends with zero change when the level before it was already capped
                        // to 1. It is removed, and index steps back so the node that shifted into
                        // its place is still visited.
                        if (node.Counter == 0)
                        {
                            NodeList.RemoveAt(index);
                            index--;
                        }
                    }
                }
            }
        }

        //标准的Timeline
        public Boolean IsNormalized()
        {
            // Only the node count and the types of the first and last nodes are checked, not their
            // times or order.
            if (NodeList.Count() <2 || NodeList.First().Type != Node.NodeType.kStart || NodeList.Last().Type != Node.NodeType.kEnd)
            {//不标准的时间节点
                return false;
            }
            return true;
        }

        //单值的timeline
        public Boolean IsEmpty()
        {
            if((IsNormalized() && NodeList.Count ==2) 
                || NodeList.Count()==0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The passed node is stored itself, and its Counter or Sum is overwritten. With kSum the
        /// level is given and Counter is derived from the last node; with kCounter the change is
        /// given and Sum is derived. On an empty list, an unknown addType adds nothing.
        /// </summary>
        public void AddNode(Node node,Node.AddType addType)
        {
            //检查NodeList是否为空
            if (NodeList.Count() <= 0)
            {
                switch (addType)
                { 
                    case Node.AddType.kCounter:
                        node.Sum = node.Counter;
                        break;
                    case Node.AddType.kSum:
                        node.Counter = node.Sum;
                        break;
                    default:
                        return;
                }                
                NodeList.Add(node);
                return;
            }

            // Only the last node is compared, so nodes must arrive in time order.
            Node last = NodeList.Last();
            //检查是否kSum
            if (addType == Node.AddType.kSum)
            {
                node.Counter = node.Sum - last.Sum;
            }

            //检查是否时间重合
            if (last.Time.Equals(node.Time))
            {
                //更新
                last.Counter += node.Counter;
                // A node at the same time as the last one is folded into it instead of becoming a
                // second node.
                last.Sum += node.Counter;
            }
            else
            {
                //kCounter计算
                node.Sum =  last.Sum +  node.Counter;
                // A previous kNormal node with zero change no longer marks a step and is removed
                // after the append; start and end nodes are kept.
                NodeList.Add(node);

                //删除尾节点的0
                if (last.Counter == 0 && last.Type == Node.NodeType.kNormal)
                {
                    NodeList.Remove(last);
                }
            }
        }

        /// <summary>
        /// 合并TimeLine，合并规则：同一融合方法。
        /// 也简单提供一个累加的功能，以便Debug
        /// </summary>
        /// <param name="tlMerge"></param>
        /// <param name="bAccumulate"></param>
        public void MergeBy(Timeline tlMerge, Boolean bAccumulate = false)
        {
            //完全规范化
            if (tlMerge.IsNormalized() == false
                || this.IsNormalized() == false) return;

            // If either line is not normalized, the method returns and this timeline stays
            // unchanged. Its own nodes are deep-copied before clearing, because the result is
            // rebuilt into the same NodeList.
            List<Node> nodesA = tlMerge.NodeList;
            //深层拷贝
            List<Node> nodesB = this.NodeList.DeepCopy();
            //清空本容器，创建新数据
            this.NodeList.Clear();
            

            double valueA = 0;
            double valueB = 0;
            //双指针
            int iA = 1;
            // Both walks skip the head at index 0. valueA and valueB hold each line's current
            // level and change only when that line's node is consumed.
            int iB = 1;

            while (iA < nodesA.Count
                && iB < nodesB.Count)
            {                
                Node sA = nodesA[iA];
                Node sB = nodesB[iB];
                DateTime timeA = sA.Time;
                DateTime timeB = sB.Time;


                Node node;
                if (timeA == timeB)
                {
                    node = new Node(timeA, 0);
                    iA++;
                    iB++;

                    valueA = sA.Sum;
                    valueB = sB.Sum;
                }
                else if (timeA < timeB)
                {
                    node = new Node(timeA, 0);
                    iA++;

                    valueA = sA.Sum;

                }
                else
                {
                    node = new Node(timeB, 0);
                    iB++;
                    valueB = sB.Sum;
                }

                if (bAccumulate)
                {
                    node.Sum = valueA + valueB;
                }
                else //默认执行策略
                {
                    // The product works as a mask: where tlMerge is at 0 the result is 0, and
                    // where it is at 1 this line's level passes through. For example, a level of 3
                    // against a mask of 1 stays 3.
                    node.Sum = valueA * valueB;
                }

                AddNode(node, Node.AddType.kSum);
            }

            // Merged nodes are kNormal, so the head is re-inserted, and a node at the tail time
            // becomes kEnd.
            this.Normalize(false);

        }
        /// <summary>
        /// 采用二分法查找时间点对应的并发数
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public Double GetCounterByTime(DateTime time)
        {
            //如果没有节点数
            if (NodeList.Count <= 0)
            { 
                return 0;
            }
            //二分法查找
            int index = NodeList.BinarySearch(new Node(time, 0));
            //含有精确匹配
            if (index >= 0
                && index < NodeList.Count)
            {
                return NodeList[index].Sum;
            }
            //插入点在0 左边
            else if (index == -1)
            {
                return 0;
            }

            //插入点不在0 对应左相邻元素的并发值
            int refIndex = (0 - index - 2);
            return NodeList[refIndex].Sum;
        }

        /// <summary>
        /// 这段时间的usageTime是指规范化的节点中，0之前出现
        /// 规范化，以及存储过程中排序的过程中将二值量转化为实值
        /// </summary>
        /// <returns></returns>
        public double GetUsageTime()
        {
            if (NodeList == null || NodeList.Count <= 1)
            {
                return 0;
            }
            double usageDuration = 0;
            for (int i = 0; i < NodeList.Count - 1; i++)
            {
                Node node1 = NodeList[i];
                Node node2 = NodeList[i + 1];

                // An interval counts when the level at its start is positive. Example: Sum 1 at
                // 9:00 followed by a node at 9:30 adds 30 minutes.
                if (GetCounterByTime(node1.Time) > 0)
                {
                    usageDuration += (node2.Time - node1.Time).TotalMinutes;
                }
            }

            return usageDuration;
        }
    }
    //Timeline的元素
    [Serializable]
    public class Node : IComparable<Node>
    {        
        public enum AddType
        { 
            kCounter=0,kSum
        }
        public enum NodeType
        { 
            kNormal=0,kStart,kEnd
        }

        public Node(DateTime time,int counter,NodeType eType=NodeType.kNormal)
        {
            Time = time;
            Counter = counter;
            Sum = 0;
            Type = eType;
        }

        /// <summary>
        /// Only Time is compared, which is what GetCounterByTime's binary search relies on.
        /// </summary>
        public Int32 CompareTo(Node obj)
        {
            return Time.CompareTo(obj.Time);
        }

        public DateTime Time { get; set; }
        public double Counter { get; set; }
        public double Sum { get; set; }
        public NodeType Type { get; set; }
    }
}
