/*
 * Times sections of code. Stopwatch measures wall time between Start and Stop using Clock.UtcNow.
 * PerfTimer keeps a static, lock-guarded list of stopwatches by tag, plus running totals per tag
 * and name. Start(tag) begins or restarts a tag's timer, AddItem adds the time since the last lap
 * to a named item and restarts the timer, and GetItems returns the totals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NorneFen.Util
{
    public class Stopwatch
    {
        [NonSerialized]
        public DateTime startTime = Clock.UtcNow;
        /// <summary>
        /// DateTime.MinValue marks a running watch; Stop replaces it with the stop time.
        /// </summary>
        [NonSerialized]
        public DateTime endTime = DateTime.MinValue;

        /// <summary>
        /// While running it measures up to now, and once stopped the value stays fixed. A watch
        /// stopped 250.7 ms after starting reports 250, because the cast truncates.
        /// </summary>
        public int ElapsedMilliseconds {
            get {
                if(endTime == DateTime.MinValue) {
                    return (int)(Clock.UtcNow - startTime).TotalMilliseconds;
                }
                else {
                    return (int)(endTime - startTime).TotalMilliseconds;
                }
            }
        }

        public void Start() {
            startTime = Clock.UtcNow;
            endTime = DateTime.MinValue;
        }

        public void Reset() {
            startTime = Clock.UtcNow;
            endTime = DateTime.MinValue;
        }

        public void Stop() {
            endTime = Clock.UtcNow;
        }
    }

    public class PerfTimer
    {
/// <summary>
/// Pairs a tag with its stopwatch; lookups compare tags by string equality.
/// </summary>
public class Timer
{
    public string tag;
    public Stopwatch watch;
}

        protected static List<Timer> mTimers = new List<Timer>();

        public class Item
        {
            public string name;
            public string tag;
            /// <summary>
            /// The number of AddItem laps summed into elapsedTime, which is in milliseconds.
            /// </summary>
            public int count;
            public float elapsedTime;

            public Item(string name, string tag, float time) {
                this.name = name;
                this.tag = tag;
                this.elapsedTime = time;
                this.count = 1;
            }
        }

        protected static List<Item> mItems = new List<Item>();

        /// <summary>
        /// Guards both static lists; every public method takes it.
        /// </summary>
        private static object mLocker = new object();

        public static void Reset() {
            lock(mLocker) {
                mTimers.Clear();
                mItems.Clear();
            }
        }

        public static void Reset(string tag) {
            lock(mLocker) {
                // Only the first timer with this tag is removed, but every item with the tag is.
                // The i-- keeps the index on the element that moved down.
                for(int i = 0; i < mTimers.Count; i++) {
                    if(mTimers[i].tag == tag) {
                        mTimers.RemoveAt(i--);
                        break;
                    }
                }

                for(int i = 0; i < mItems.Count; i++) {
                    if(mItems[i].tag == tag) {
                        mItems.RemoveAt(i--);
                    }
                }
            }
        }

        public static void Stop(string tag) {
            lock(mLocker) {
                for(int i = 0; i < mTimers.Count; i++) {
                    // Stopping freezes the elapsed value; the timer stays in the list under its
                    // tag.
                    if(mTimers[i].tag == tag) {
                        mTimers[i].watch.Stop();
                        break;
                    }
                }
            }
        }

        public static void Start(string tag) {
            lock(mLocker) {
                for(int i = 0; i < mTimers.Count; i++) {
                    if(mTimers[i].tag == tag) {
                        mTimers[i].watch.Reset();
                        mTimers[i].watch.Start();

                        return;
                    }
                }

                Timer newTimer = new Timer();
                newTimer.tag = tag;
                newTimer.watch = new Stopwatch();
                newTimer.watch.Reset();
                newTimer.watch.Start();

                mTimers.Add(newTimer);
            }
        }

        public static float GetElapsed(string tag) {
            lock(mLocker) {
                Stopwatch watch = null;

                for(int i = 0; i < mTimers.Count; i++) {
                    if(mTimers[i].tag == tag) {
                        watch = mTimers[i].watch;
                        break;
                    }
                }

                if(watch == null) {
                    // An unknown tag reads as zero rather than failing.
                    return 0f;
                }

                return watch.ElapsedMilliseconds;
            }
        }

        public static void AddItem(string name, string tag) {
            lock(mLocker) {
                Stopwatch watch = null;

                for(int i = 0; i < mTimers.Count; i++) {
                    if(mTimers[i].tag == tag) {
                        watch = mTimers[i].watch;
                        break;
                    }
                }

                if(watch == null) {
                    return;
                }

                // After Start("load"), an AddItem("parse", "load") 30 ms later records count 1 and
                // 30 ms; another 20 ms later it becomes count 2 and 50 ms. An unknown tag records
                // nothing.
                for(int i = 0; i < mItems.Count; i++) {
                    if(mItems[i].tag == tag && mItems[i].name == name) {
                        mItems[i].count++;
                        mItems[i].elapsedTime += watch.ElapsedMilliseconds;
                        // Restarting makes each lap measure only the time since the previous
                        // AddItem, and after a Stop it also sets the watch running again.
                        watch.Reset();
                        watch.Start();

                        return;
                    }
                }

                mItems.Add(new Item(name, tag, watch.ElapsedMilliseconds));
                watch.Reset();
                watch.Start();
            }
        }

        public static List<Timer> GetTimers() {
            lock(mLocker) {
                // Returns a copy, so callers may read it outside the lock.
                return new List<Timer>(mTimers);
            }
        }

        public static List<Item> GetItems() {
            lock(mLocker) {
                // The list is new, but its Item objects are the same instances that AddItem keeps
                // updating.
                return new List<Item>(mItems);
            }
        }
    }
}
