/*
 * Grid cell used by the A* search, ordered for BinaryHeap by f with h breaking ties. It holds its
 * grid position, its entry cost, the search scores and its links to neighbouring cells.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IxraTor.Core
{
    /// <summary>
    /// A*寻路的网格节点
    /// </summary>
    public class Node : IComparable<Node>
    {
        /// <summary>
        /// 在网格中的位置（行，列）
        /// </summary>
        public Vector2Int gridIndex;

        /// <summary>
        /// 进入该节点的基础消耗
        /// </summary>
        public int c;

        /// <summary>
        /// 起点到该节点的消耗
        /// </summary>
        public int g;

        /// <summary>
        /// 该节点到终点的估计消耗
        /// </summary>
        public int h;

        /// <summary>
        /// g + h
        /// </summary>
        public int f;

        public Node father;
        public bool isOpen;
        public bool isClose;
        public bool isBlock;

        /// <summary>
        /// 相邻可通行的节点
        /// </summary>
        public List<Node> connectedNodes = new List<Node>();

        public Node(int row, int column, int cost, bool block)
        {
            gridIndex = new Vector2Int(row, column);
            c = cost;
            isBlock = block;
        }

        /// <summary>
        /// 以曼哈顿距离估计到终点的消耗
        /// </summary>
        public void SetH(Node destination)
        {
            // For example, from (2,3) to (5,1) the estimate is |2-5| + |3-1| = 5.
            h = Mathf.Abs(gridIndex.x - destination.gridIndex.x) + Mathf.Abs(gridIndex.y - destination.gridIndex.y);
        }

        public int CompareTo(Node other)
        {
            // On equal f, the node with the smaller h sorts first; for example, f 10 with h 3
            // comes before f 10 with h 5.
            int result = f.CompareTo(other.f);
            return result != 0 ? result : h.CompareTo(other.h);
        }
    }
}
