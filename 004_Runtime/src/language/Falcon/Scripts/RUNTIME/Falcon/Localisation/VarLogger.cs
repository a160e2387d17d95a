/*
 * Keeps a rolling history of string values per id in a shared static dictionary. Each entry is
 * stamped with a color and the frame it was logged on. Log creates the history on the first use of
 * an id, and each history keeps at most the 100 newest entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Torbebex.Falcon.RUNTIME
{
    public class VarLogger
    {
        public class element {
            public string value;
            public Color col;
            public int frame;

            public element(string v, Color c) {
                value = v;
                col = c;
                // Time.frameCount is the frame of the call, so entries logged during the same
                // frame share this value.
                frame = Time.frameCount;
            }

            public element(string v) {
                value = v;
                col = Color.white;
                frame = Time.frameCount;
            }
        }


        public class data {
            public List<element> datas = new List<element>();
            public bool showAllItems;

            public void Add(string val, Color col) {
                datas.Add(new element(val, col));
                // Removes the oldest entry at index 0. For example, the 101st Add evicts the first
                // entry and leaves 100.
                if (datas.Count > 100) {
                    datas.RemoveAt(0);
                }
            }
            public void Add(string val) {
               Add(val,Color.white);
            }
        }

        /// <summary>
        /// Log adds keys here but never removes them, so the set of ids only grows.
        /// </summary>
        public static Dictionary<string, data> mDic = new Dictionary<string, data>();

        public static void Log(string id, string val) {
            if (!mDic.ContainsKey(id)) {
                mDic.Add(id, new data());
            }
            mDic[id].Add(val);
        }
        public static void Log(string id, string val, Color col) {
            if (!mDic.ContainsKey(id))
            {
                mDic.Add(id, new data());
            }
            mDic[id].Add(val,col);
        }
    }
}
