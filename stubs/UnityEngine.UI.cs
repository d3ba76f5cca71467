// Stand-in for Unity's UI package (namespace UnityEngine.UI), which is not here: texts, images and
// buttons keep what the scripts give them; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        public Font font;
        public int fontSize = 40;

        // Grows with the text's length, as a rendered line would.
        public float preferredWidth => text.Length * fontSize * 0.6f;

        protected virtual void Awake() { }
        protected virtual void Start() { }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Button : MonoBehaviour
    {
        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>A tap: it reaches onClick only when the button is interactable and active.</summary>
        public void Click()
        {
            if (interactable && isActiveAndEnabled)
                onClick.Invoke();
        }

        public class ButtonClickedEvent
        {
            readonly List<Action> _listeners = new List<Action>();
            public void AddListener(Action call) => _listeners.Add(call);
            public void Invoke() => _listeners.ForEach(call => call());
        }
    }
}
