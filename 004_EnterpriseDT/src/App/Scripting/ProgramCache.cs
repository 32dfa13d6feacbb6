/*
 * Caches compiled Jint Program objects by string key, holding at most maxSize entries and evicting
 * the earliest-added key once full. Every method locks on the instance, so one cache can be shared
 * between threads. Storing under an existing key replaces the program without moving that key in
 * the eviction order.
 */
using System.Collections.Generic;
using Jint.Expressions;

namespace App.Scripting
{
    class ProgramCache
    {
        private int maxSize;
        private Dictionary<string, Program> programs;
        private Queue<string> keyQueue;

        public ProgramCache()
        {
            maxSize = 100;
            programs = new Dictionary<string, Program>();
            keyQueue = new Queue<string>();
        }

        public ProgramCache(int size)
        {
            maxSize = 100;
            programs = new Dictionary<string, Program>();
            keyQueue = new Queue<string>();
            maxSize = size;
        }

        public bool TryGetProgram(string key, out Program program)
        {
            lock (this)
            {
                return programs.TryGetValue(key, out program);
            }
        }

        public void AddProgram(string key, Program program)
        {
            lock (this)
            {
                if (!programs.ContainsKey(key))
                {
                    // With a size of 2, adding "a", "b" and then "c" removes "a" before "c" is
                    // queued.
                    if (keyQueue.Count == maxSize)
                    {
                        string oldestKey = keyQueue.Dequeue();
                        programs.Remove(oldestKey);
                    }
                    keyQueue.Enqueue(key);
                }
                programs[key] = program;
            }
        }

        public void Clear()
        {
            lock (this)
            {
                programs.Clear();
                keyQueue.Clear();
            }
        }
    }
}
