// Stand-in for the KdTree library (KdTree namespace): a small 2-d/k-d tree with nearest-neighbour search.
using System;
using System.Collections.Generic;

namespace KdTree
{
    /// <summary>A point of the tree and the value stored with it.</summary>
    public class KdTreeNode<TKey, TValue>
    {
        public TKey[] Point;
        public TValue Value;

        internal KdTreeNode<TKey, TValue> Left;
        internal KdTreeNode<TKey, TValue> Right;

        public KdTreeNode(TKey[] point, TValue value)
        {
            Point = point;
            Value = value;
        }
    }

    /// <summary>
    /// A k-d tree: Add inserts a point (an existing point is skipped), GetNearestNeighbours returns up
    /// to count nodes ordered furthest first, the nearest last (the order the app's callers read).
    /// </summary>
    public class KdTree<TKey, TValue>
    {
        private readonly int mDimensions;
        private readonly Math.ITypeMath<TKey> mTypeMath;
        private KdTreeNode<TKey, TValue> mRoot;

        public int Count { get; private set; }

        public KdTree(int dimensions, Math.ITypeMath<TKey> typeMath)
        {
            mDimensions = dimensions;
            mTypeMath = typeMath;
        }

        public bool Add(TKey[] point, TValue value)
        {
            if (point == null || point.Length != mDimensions)
            {
                throw new ArgumentException("point must have " + mDimensions + " dimensions");
            }
            KdTreeNode<TKey, TValue> node = new KdTreeNode<TKey, TValue>(point, value);
            if (mRoot == null)
            {
                mRoot = node;
                Count++;
                return true;
            }
            KdTreeNode<TKey, TValue> parent = mRoot;
            int depth = 0;
            while (true)
            {
                if (SamePoint(parent.Point, point))
                {
                    return false;
                }
                int axis = depth % mDimensions;
                bool left = mTypeMath.Compare(point[axis], parent.Point[axis]) < 0;
                KdTreeNode<TKey, TValue> next = left ? parent.Left : parent.Right;
                if (next == null)
                {
                    if (left)
                    {
                        parent.Left = node;
                    }
                    else
                    {
                        parent.Right = node;
                    }
                    Count++;
                    return true;
                }
                parent = next;
                depth++;
            }
        }

        public KdTreeNode<TKey, TValue>[] GetNearestNeighbours(TKey[] point, int count)
        {
            if (count < 0)
            {
                throw new ArgumentException("Number of neighbours cannot be negative");
            }
            // Best nodes so far, kept sorted nearest first.
            List<KeyValuePair<double, KdTreeNode<TKey, TValue>>> best = new List<KeyValuePair<double, KdTreeNode<TKey, TValue>>>();
            if (count > 0)
            {
                Search(mRoot, point, 0, count, best);
            }
            KdTreeNode<TKey, TValue>[] result = new KdTreeNode<TKey, TValue>[best.Count];
            for (int i = 0; i < best.Count; i++)
            {
                result[best.Count - 1 - i] = best[i].Value;
            }
            return result;
        }

        private void Search(KdTreeNode<TKey, TValue> node, TKey[] point, int depth, int count, List<KeyValuePair<double, KdTreeNode<TKey, TValue>>> best)
        {
            if (node == null)
            {
                return;
            }
            double distance = mTypeMath.DistanceSquared(node.Point, point);
            if (best.Count < count || distance < best[best.Count - 1].Key)
            {
                int at = best.Count;
                while (at > 0 && best[at - 1].Key > distance)
                {
                    at--;
                }
                best.Insert(at, new KeyValuePair<double, KdTreeNode<TKey, TValue>>(distance, node));
                if (best.Count > count)
                {
                    best.RemoveAt(best.Count - 1);
                }
            }

            int axis = depth % mDimensions;
            double diff = mTypeMath.Difference(point[axis], node.Point[axis]);
            KdTreeNode<TKey, TValue> near = diff < 0 ? node.Left : node.Right;
            KdTreeNode<TKey, TValue> far = diff < 0 ? node.Right : node.Left;
            Search(near, point, depth + 1, count, best);
            // The other side can only hold nearer points if the splitting plane is nearer than the worst kept.
            if (best.Count < count || diff * diff < best[best.Count - 1].Key)
            {
                Search(far, point, depth + 1, count, best);
            }
        }

        private bool SamePoint(TKey[] a, TKey[] b)
        {
            for (int i = 0; i < mDimensions; i++)
            {
                if (mTypeMath.Compare(a[i], b[i]) != 0)
                {
                    return false;
                }
            }
            return true;
        }
    }
}

namespace KdTree.Math
{
    /// <summary>The arithmetic the tree needs on its key type.</summary>
    public interface ITypeMath<T>
    {
        int Compare(T a, T b);
        double Difference(T a, T b);
        double DistanceSquared(T[] a, T[] b);
    }

    /// <summary>Int keys; distances are worked out in double so large coordinates don't overflow.</summary>
    public class IntMath : ITypeMath<int>
    {
        public int Compare(int a, int b)
        {
            return a.CompareTo(b);
        }

        public double Difference(int a, int b)
        {
            return (double)a - b;
        }

        public double DistanceSquared(int[] a, int[] b)
        {
            double sum = 0;
            for (int i = 0; i < a.Length; i++)
            {
                double d = (double)a[i] - b[i];
                sum += d * d;
            }
            return sum;
        }
    }
}
