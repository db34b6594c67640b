using UnityEngine;
using Base.TOOL;

namespace UI
{
    /// <summary>
    /// The overlay over the first-person view. A hit shows the mark of the armor that was hit and a
    /// shot the muzzle flash, each for a moment; interference, a lost link and the dead state stay
    /// shown while they last. Each is a child of the overlay (Hit/&lt;armor&gt;, Fire, Interference,
    /// Disconnect, Dead).
    /// </summary>
    public class EffectScreen : U3DSingleton<EffectScreen>
    {
        private const float HitShowTime = 0.5f;
        private const float FireShowTime = 0.1f;

        private bool mIsConnect = true;
        private bool mIsInterferance = false;
        private bool mIsDead = false;
        private int mHitArmor = -1;
        private float mHitEndTime = -1f;
        private float mFireEndTime = -1f;

        public bool IsConnect
        {
            get { return mIsConnect; }
            set
            {
                mIsConnect = value;
                Show("Disconnect", !mIsConnect);
            }
        }

        public bool IsInterferance
        {
            get { return mIsInterferance; }
            set
            {
                mIsInterferance = value;
                Show("Interference", mIsInterferance);
            }
        }

        public bool IsDead
        {
            get { return mIsDead; }
        }

        /// <summary>
        /// The armor whose hit mark shows now (-1: none).
        /// </summary>
        public int HitArmor
        {
            get { return Time.time < mHitEndTime ? mHitArmor : -1; }
        }

        public bool IsFireShowing
        {
            get { return Time.time < mFireEndTime; }
        }

        private void Update()
        {
            if (mHitArmor >= 0 && Time.time >= mHitEndTime)
            {
                Show("Hit/" + mHitArmor, false);
                mHitArmor = -1;
            }
            if (mFireEndTime >= 0f && Time.time >= mFireEndTime)
            {
                Show("Fire", false);
                mFireEndTime = -1f;
            }
        }

        // 装甲被击中
        public void Hieted(int index)
        {
            if (mHitArmor >= 0)
            {
                Show("Hit/" + mHitArmor, false);
            }
            mHitArmor = index;
            mHitEndTime = Time.time + HitShowTime;
            Show("Hit/" + index, true);
        }

        // 开火
        public void Fire()
        {
            mFireEndTime = Time.time + FireShowTime;
            Show("Fire", true);
        }

        public void SetStateDead()
        {
            mIsDead = true;
            Show("Dead", true);
        }

        public void SetStateNormal()
        {
            mIsDead = false;
            Show("Dead", false);
        }

        private void Show(string path, bool show)
        {
            Transform child = transform.Find(path);
            if (child == null)
            {
                child = MakeChild(path);
            }
            child.gameObject.SetActive(show);
        }

        private Transform MakeChild(string path)
        {
            Transform parent = transform;
            foreach (string name in path.Split('/'))
            {
                Transform child = parent.Find(name);
                if (child == null)
                {
                    child = new GameObject(name).transform;
                    child.SetParent(parent, false);
                }
                parent = child;
            }
            return parent;
        }
    }
}
