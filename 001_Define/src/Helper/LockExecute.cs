/*
 * Keeps named locks that block an action from running twice. Each lock is held until released or
 * is released after a given number of seconds. A lazily created MonoBehaviour that persists across
 * scene loads holds the code-to-lock table and runs the expiry coroutines. Static LOCK creates it,
 * while ISLOCK, UNLOCK and CLEAR do nothing before it exists.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Helper
{
    public class LockExecute : MonoBehaviour
    {
        class LockData
        {
            public string code;
            public float lifeTime;
        }
        
        private Dictionary<string, LockData> Data = new Dictionary<string, LockData>();

        /// <summary>
        /// Assigned only by LOCK when it creates the holder object.
        /// </summary>
        public static LockExecute Inst = null;
		void Awake()
		{
			GameObject.DontDestroyOnLoad(this);
		}

        private bool Lock(string code, float lifeTime)
        {
            // A code that is already held makes LOCK return false and leaves the existing lifetime
            // unchanged.
            if(Data.ContainsKey(code) == true)
            {
                Debug.Log(string.Format("Already Locked - {0}, {1}", code, lifeTime));
                return false;
            }
            LockData data = new LockData();
            data.code = code;
            data.lifeTime = lifeTime;
            Data.Add(code, data);

            // Zero or negative lifetimes, including the default -1, never expire and stay until
            // UNLOCK or CLEAR.
            if (data.lifeTime > 0)
            {
                StartCoroutine(WaitLifeTime(data));
            }
                return true;
        }

        private void Unlock(string code)
        {
            if (Data.ContainsKey(code))
            {
                Data.Remove(code);
            }
        }

        private void ClearAll()
        {
            Data.Clear();
        }

        private bool IsLock(string code)
        {
            return Data.ContainsKey(code);
        }

        private IEnumerator WaitLifeTime(LockData data)
        {
            yield return new WaitForSeconds(data.lifeTime);
            // Removes whatever lock holds this code when the time is up, even one taken again
            // after an earlier UNLOCK; CLEAR does not stop these coroutines.
            Unlock(data.code);
        }

        public static bool LOCK(string code, float lifeTime = -1)
        {
            if(Inst == null)
            {
                GameObject obj = new GameObject();
                obj.name = "LockExecute";
                Inst = obj.AddComponent<LockExecute>() as LockExecute;
            }
            return Inst.Lock(code, lifeTime);
        }
        public static bool ISLOCK(string code)
        {
            if (Inst == null)
            {                
                return false;
            }
            return Inst.IsLock(code);
        }

        public static void UNLOCK(string code)
        {
            if (Inst == null)
            {
                return;
            }
            Inst.Unlock(code);
        }

        public static void CLEAR()
        {
            if (Inst == null)
            {
                return;
            }
            Inst.ClearAll();
        }
    }
}
