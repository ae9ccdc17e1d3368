using UnityEngine;

namespace WelbeVel
{
    /// <summary>
    /// A MonoBehaviour that the scene holds once: the one woken last is the instance.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        public static T instance;

        protected virtual void Awake()
        {
            instance = (T)this;
        }
    }
}
