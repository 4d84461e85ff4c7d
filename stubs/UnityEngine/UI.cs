// Stands in for Unity's UI (UnityEngine.UI: Button, Image, Text, Slider) and UnityEngine.Events.
// A button's OnClick holds runtime listeners and persistent ones (target, method name, optional
// argument), as a scene stores them; Instantiate points a copied persistent listener at the clones.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> _listeners = new List<UnityAction>();
        readonly List<(Object target, string method, object argument)> _persistent = new List<(Object, string, object)>();

        public void AddListener(UnityAction call) => _listeners.Add(call);

        // what the editor's UnityEventTools.AddPersistentListener stores in a scene
        public void AddPersistentListener(Object target, string methodName, object argument = null) => _persistent.Add((target, methodName, argument));

        public void Invoke()
        {
            foreach (var (target, method, argument) in _persistent.ToArray())
            {
                MethodInfo info = target.GetType().GetMethods().First(m => m.Name == method && m.GetParameters().Length == (argument == null ? 0 : 1));
                info.Invoke(target, argument == null ? null : new[] { argument });
            }
            foreach (UnityAction listener in _listeners.ToArray())
                listener();
        }

        internal UnityEvent CloneFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEvent)System.Activator.CreateInstance(GetType());
            foreach (var (target, method, argument) in _persistent)
                copy._persistent.Add((map.TryGetValue(target, out Object t) ? t : target, method,
                    argument is Object o && map.TryGetValue(o, out Object a) ? a : argument));
            return copy;
        }
    }
}

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color disabledColor { get; set; }
    }

    public class Image : Behaviour
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1;
    }

    public class Text : Behaviour
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
        public Color color { get; set; } = Color.white;
    }

    public class Slider : Behaviour
    {
        public float maxValue { get; set; } = 1;
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        public bool interactable { get; set; } = true;
        public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white, disabledColor = Color.gray };
        /// <summary>
        /// This stub always looks up the Image on the button's own object and cannot be set,
        /// whereas Unity's Button.image is the targetGraphic as an Image and can be assigned.
        /// </summary>
        public Image image => GetComponent<Image>();
    }
}
