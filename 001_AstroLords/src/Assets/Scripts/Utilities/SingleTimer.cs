/*
 * A single shared timer that raises OnceASecond subscribers about once per second of game time. It
 * runs only while some caller invokes DoUpdate every frame.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Utilities
{
    public sealed class SingleTimer
    {
        #region Once a second implementation
        private Action _onceASecond;
        private float _oneSecondTimer = 0f;

        public event Action OnceASecond
        {
            add { Instance._onceASecond += value; }
            remove { Instance._onceASecond -= value; }
        }

        public void DoUpdate()
        {
            CheckForOnceASecond();
        }

        private void CheckForOnceASecond()
        {
            _oneSecondTimer += Time.deltaTime;

            if (_oneSecondTimer < 1f)
                return;

            // Subtracting keeps the leftover time: frames of 0.4 s reach 1.2, fire and carry 0.2.
            // A 2.5 s frame fires now and again on the next frame.
            _oneSecondTimer -= 1f;

            if (_onceASecond != null)
                _onceASecond();
        }
        #endregion

        #region Singleton implementation
        SingleTimer() { }

        private static readonly SingleTimer SingletonInstance = new SingleTimer();

        public static SingleTimer Instance { get { return SingletonInstance; } }
        #endregion
    }
}
