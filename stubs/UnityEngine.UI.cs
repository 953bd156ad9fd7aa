// Stand-in for Unity's UI widgets (namespace UnityEngine.UI), which can't be had here: they hold
// their text and run their events, and draw nothing.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class InputField : MonoBehaviour
    {
        public UnityEvent<string> onValueChange = new UnityEvent<string>();
        private string mText = "";

        /// <summary>Fires onValueChange when the text changes, as typing does.</summary>
        public string text
        {
            get { return mText; }
            set
            {
                if (mText == value) return;
                mText = value;
                onValueChange.Invoke(value);
            }
        }
    }

    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Image : MonoBehaviour { }
}
