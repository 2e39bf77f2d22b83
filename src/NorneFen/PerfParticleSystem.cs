/*
 * Switches child particle-system GameObjects on or off by the PerfManager option level, each
 * Option giving an inclusive level range. In play mode the component is a registered handler for
 * its lifetime; in edit mode an empty options list is filled from the hierarchy. With
 * noChangeInPlaying set, a change that arrives while the effect runs is held and applied by Update
 * once the effect has finished.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace NorneFen
{
    [ExecuteInEditMode]
    public class PerfParticleSystem : MonoBehaviour, IPerfHandler
    {
        public bool noChangeInPlaying = false;

        [Serializable]
        public class Option
        {
            public ParticleSystem particleSystem;
            public int minLevel = 0;
            public int maxLevel = 100;
        }

        public List<Option> options = new List<Option>();

        private ParticleSystem mParticleSystem = null;

        private bool mPendingChange = false;

        private void Awake() {
            mParticleSystem = base.particleSystem;

            if(Application.isPlaying && ManagerBase<PerfManager>.instance) {
                ManagerBase<PerfManager>.instance.RegisterHandler(this);
            }

            if(!Application.isPlaying && options.Count == 0) {
                // Passing true includes inactive children, and the result also holds this object's
                // own particle system if it has one.
                ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>(true);

                foreach(ParticleSystem childParticleSystem in particleSystems) {
                    Option newOption = new Option();

                    newOption.particleSystem = childParticleSystem;

                    options.Add(newOption);
                }
            }
        }

        private void OnDestroy() {
            if(Application.isPlaying && ManagerBase<PerfManager>.instance) {
                ManagerBase<PerfManager>.instance.UnregisterHandler(this);
            }
        }

        private void Update() {
            // The held change waits until the root has stopped and has no live particles, children
            // included.
            if(mPendingChange && !mParticleSystem.isPlaying && !mParticleSystem.IsAlive(true)) {
                mPendingChange = false;

                OnOptionChanged(ManagerBase<PerfManager>.instance.optionLevel);
            }
        }

        public void OnOptionChanged(int level) {
            if(noChangeInPlaying) {
                if(mParticleSystem.isPlaying || mParticleSystem.IsAlive(true)) {
                    mPendingChange = true;

                    return;
                }
            }

            mPendingChange = false;

            foreach(Option option in options) {
                if(!option.particleSystem) {
                    continue;
                }

                // The range is inclusive on both ends: with minLevel 1 and maxLevel 3, levels 1 to
                // 3 switch the child on, and 0 or 4 switch it off.
                bool active = !(option.minLevel > level) && !(option.maxLevel < level);

                if(active == option.particleSystem.gameObject.activeSelf) {
                    continue;
                }

                option.particleSystem.gameObject.SetActive(active);

                // A child switched on while the effect is playing is started together with its own
                // children, so it joins the running effect.
                if(active && mParticleSystem.isPlaying) {
                    option.particleSystem.Play(true);
                }
            }
        }
    }
}
