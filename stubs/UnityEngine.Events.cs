// Stand-in for Unity's events (namespace UnityEngine.Events), which can't be had here.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        /// <summary>
        /// Holds only listeners added in code; Unity's UnityEvent also runs those set in the
        /// Inspector.
        /// </summary>
        private UnityAction mCalls;
        public void AddListener(UnityAction call) { mCalls += call; }
        public void Invoke() { mCalls?.Invoke(); }
    }

    public class UnityEvent<T0>
    {
        private UnityAction<T0> mCalls;
        public void AddListener(UnityAction<T0> call) { mCalls += call; }
        public void Invoke(T0 arg0) { mCalls?.Invoke(arg0); }
    }
}
