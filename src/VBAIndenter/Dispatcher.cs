/*
 * Event-argument types that carry a single reference item, with a subclass that also records the
 * name the item had before a rename.
 */
using Microsoft.Vbe.Interop;
using System;

namespace VBAIndenter
{
    public class DispatcherEventArgs<T> : EventArgs where T : class
    {
        private readonly T _item;

        public DispatcherEventArgs(T item)
        {
            _item = item;
        }

        public T Item { get { return _item; } }
    }

    public class DispatcherRenamedEventArgs<T> : DispatcherEventArgs<T> where T : class
    {
        private readonly string _oldName;

        /// <summary>
        /// oldName is stored as given, with no null or empty check.
        /// </summary>
        public DispatcherRenamedEventArgs(T item, string oldName)
            : base(item)
        {
            _oldName = oldName;
        }

        public string OldName { get { return _oldName; } }
    }
}
