/*
 * Holds one integer performance option level, saves it as a small JSON object in PlayerPrefs under
 * KEY, and pushes each change to registered IPerfHandler objects. Awake loads the stored level
 * through the optionLevel setter. A loaded value that differs from the current one is therefore
 * broadcast and written back at once.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using MiniJSON;

namespace NorneFen
{
    public class PerfManager : ManagerBase<PerfManager>
    {
        public string KEY = "Performance";

        private int mOptionLevel = 0;

        protected HashSet<IPerfHandler> mHandlers = new HashSet<IPerfHandler>();

        public PerfManager() {
        }

        public int optionLevel {
            get {
                return mOptionLevel;
            }
            // Setting the same value returns early, so there is no broadcast and no PlayerPrefs
            // write.
            set {
                if(mOptionLevel == value) {
                    return;
                }

                mOptionLevel = value;

                NotifyOptionLevel();

                Save();
            }
        }

        protected override void Awake () {
            base.Awake();

            Load();
        }

        public void RegisterHandler(IPerfHandler handler) {
            if(!mHandlers.Contains(handler)) {
                mHandlers.Add(handler);

                // A handler that registers late is brought up to date at once instead of waiting
                // for the next change.
                handler.OnOptionChanged(optionLevel);
            }
        }

        public void UnregisterHandler(IPerfHandler handler) {
            if(mHandlers.Contains(handler)) {
                mHandlers.Remove(handler);
            }
        }

        private void NotifyOptionLevel() {
            // The set is rebuilt rather than edited in place because a HashSet cannot be changed
            // while it is enumerated; null entries are dropped along the way.
            HashSet<IPerfHandler> newHandlers = new HashSet<IPerfHandler>();

            foreach(IPerfHandler handler in mHandlers) {
                if(handler != null) {
                    handler.OnOptionChanged(optionLevel);
                    newHandlers.Add(handler);
                }
            }

            mHandlers = newHandlers;
        }

        public void Load() {
            if(!PlayerPrefs.HasKey(KEY)) {
                return;
            }

            Dictionary<string, object> dict = Json.Deserialize( PlayerPrefs.GetString(KEY) ) as Dictionary<string, object>;

            if(dict == null) {
                return;
            }

            int parsedOptionLevel = 0;

            // A stored {"optionLevel":2} with the level at 0 sets 2, notifies handlers and saves.
            // A missing key or unparsable text leaves the level as it is.
            if(MiniJSON.Util.ParseInt(dict, "optionLevel", ref parsedOptionLevel)) {
                optionLevel = parsedOptionLevel;
            }
        }

        public void Save() {
            Dictionary<string, object> dict = new Dictionary<string, object>();

            dict.Add("optionLevel", optionLevel);

            PlayerPrefs.SetString(KEY, Json.Serialize(dict));
        }
    }
}
