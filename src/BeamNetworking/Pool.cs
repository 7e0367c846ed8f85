/*
 * Keeps released objects for reuse: Acquire hands out a kept one or creates a new one, and
 * Release resets an object before keeping it.
 */
using System;
using System.Collections.Generic;

namespace BeamNetworking
{
    public class Pool<T> where T : class
    {
        private readonly Func<T> createFunction;
        private readonly Action<T> resetFunction;
        private readonly Stack<T> pool;

        public Pool(Func<T> createFunction, Action<T> resetFunction, int poolCapacity)
        {
            this.createFunction = createFunction;
            this.resetFunction = resetFunction;
            this.pool = new Stack<T>(poolCapacity);
        }

        public T Acquire()
        {
            lock (this.pool)
            {
                return this.pool.Count > 0 ? this.pool.Pop() : this.createFunction();
            }
        }

        public void Release(T obj)
        {
            this.resetFunction(obj);
            lock (this.pool)
            {
                this.pool.Push(obj);
            }
        }
    }
}
