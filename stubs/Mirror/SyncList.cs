// Stand-in for Mirror's SyncList<T>: a list that raises Callback on every change, at once (the host's server list is the client's list);
// on a server its operations are also logged for remote clients (Net), where Apply replays them.
using System.Collections;
using System;
using System.Collections.Generic;

namespace Mirror
{
    internal interface ISyncList
    {
        Type ItemType { get; }
        IList Items { get; }
        List<(byte op, int index, object item)> Log { get; }
        void Apply(byte op, int index, object item);
        void Load(IList items);
    }

    public class SyncList<T> : IList<T>, IReadOnlyList<T>, ISyncList
    {
        public enum Operation : byte { OP_ADD, OP_CLEAR, OP_INSERT, OP_REMOVEAT, OP_SET }
        public delegate void SyncListChanged(Operation op, int itemIndex, T oldItem, T newItem);
        public event SyncListChanged Callback;

        readonly List<T> objects = new List<T>();

        readonly List<(byte op, int index, object item)> log = new List<(byte, int, object)>();

        void Changed(Operation op, int index, T oldItem, T newItem)
        {
            if (NetworkServer.active) log.Add(((byte)op, index, newItem));
            Callback?.Invoke(op, index, oldItem, newItem);
        }

        Type ISyncList.ItemType => typeof(T);
        IList ISyncList.Items => objects;
        List<(byte op, int index, object item)> ISyncList.Log => log;
        void ISyncList.Load(IList items) { objects.Clear(); foreach (T item in items) objects.Add(item); }
        void ISyncList.Apply(byte op, int index, object item)
        {
            switch ((Operation)op)
            {
                case Operation.OP_ADD: Add((T)item); break;
                case Operation.OP_INSERT: Insert(index, (T)item); break;
                case Operation.OP_SET: this[index] = (T)item; break;
                case Operation.OP_REMOVEAT: RemoveAt(index); break;
                case Operation.OP_CLEAR: Clear(); break;
            }
        }

        public int Count => objects.Count;
        /// <summary>
        /// IsReadOnly is always false here and edits never throw, while Mirror makes a client's
        /// SyncList read-only and throws when a client modifies it.
        /// </summary>
        public bool IsReadOnly => false;

        public T this[int i]
        {
            get => objects[i];
            set
            {
                T old = objects[i];
                objects[i] = value;
                Changed(Operation.OP_SET, i, old, value);
            }
        }

        public void Add(T item)
        {
            objects.Add(item);
            Changed(Operation.OP_ADD, objects.Count - 1, default, item);
        }

        public void Insert(int index, T item)
        {
            objects.Insert(index, item);
            Changed(Operation.OP_INSERT, index, default, item);
        }

        public void RemoveAt(int index)
        {
            T old = objects[index];
            objects.RemoveAt(index);
            Changed(Operation.OP_REMOVEAT, index, old, default);
        }

        public bool Remove(T item)
        {
            int i = objects.IndexOf(item);
            if (i < 0) return false;
            RemoveAt(i);
            return true;
        }

        public void Clear()
        {
            objects.Clear();
            Changed(Operation.OP_CLEAR, 0, default, default);
        }

        public bool Contains(T item) => objects.Contains(item);
        public int IndexOf(T item) => objects.IndexOf(item);
        public void CopyTo(T[] array, int index) => objects.CopyTo(array, index);
        public List<T>.Enumerator GetEnumerator() => objects.GetEnumerator();
        IEnumerator<T> IEnumerable<T>.GetEnumerator() => objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => objects.GetEnumerator();
    }
}
