/*
 * Pools instances of T in one fast slot plus a fixed array, using compare-and-swap so two
 * concurrent Acquire calls cannot take the same stored item. Acquire tries the single slot, then
 * scans the array, and falls back to the factory when everything is empty. Release fills the first
 * free slot and drops the object when the pool is full. Capacity equals size: one slot plus size −
 * 1 array entries, by default twice the processor count.
 */
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace UGCFramework
{
    ///<summary>Generic object pool.</summary>
    public class ObjectPool<T> where T : class
    {
        T _firstItem;
        
        readonly Element[] _elements;
        readonly Factory _factory;

        public ObjectPool(Factory factory) : this(factory, Environment.ProcessorCount * 2) { }

        public ObjectPool(Factory factory, int size)
        {
            if(size <= 0) throw new Exception("no");
            
            _factory = factory;
            // The array is one shorter because _firstItem holds one item, so size 8 gives 1 + 7
            // slots and size 1 gives an empty array.
            _elements = new Element[size - 1];
        }
        
        T CreateInstance() { return _factory(); }
        
        public T Acquire()
        {
            var item = _firstItem;
            // The swap clears the slot only if it still holds item; a different return value means
            // another thread took it first, so the scan takes over.
            if(item == null || item != Interlocked.CompareExchange(ref _firstItem, null, item))
                item = AcquireSlow();
            
            return item;
        }
        
        ///<summary>Slow path if _firstItem was empty or taken.</summary>
        public T AcquireSlow()
        {
            var elements = _elements;
            for(var i = 0; i < elements.Length; i++)
            {
                var item = elements[i].Value;
                // Same claim-by-swap as in Acquire, applied to each array slot in turn.
                if(item != null && item == Interlocked.CompareExchange(ref elements[i].Value, null, item)) return item;
            }
            
            return CreateInstance();
        }
        
        public void Release(T obj)
        {
            if(_firstItem == null) _firstItem = obj;
            else ReleaseSlow(obj);
        }
        
        ///<summary>Slow path if _firstItem was not empty.</summary>
        public void ReleaseSlow(T obj)
        {
            var elements = _elements;
            for(var i = 0; i < elements.Length; i++)
            {
                if (elements[i].Value != null) continue;
                
                elements[i].Value = obj;
                return;
            }
        }

        public void Clear()
        {
        }
        
        ///<summary>Element wrapper struct to prevent covariance of T[] causing a type check in the write barrier.</summary>
        [DebuggerDisplay("{Value,nq}")]
        struct Element
        {
            internal T Value;
        }
        
        ///<summary>Delegate for instantiating new instances of T if the pool is empty.</summary>
        public delegate T Factory();
    }
}
