using System;
using StandIn;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    // What the editor does when it lays a scene: objects under a parent, UI texts, buttons and blank art.
    public static class Build
    {
        public static GameObject Node(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name, components);
            if (parent != null)
                go.transform.SetParent(parent, false);
            return go;
        }

        public static GameObject UI(string name, Transform parent, params Type[] components)
        {
            var go = Node(name, parent, typeof(RectTransform));
            foreach (Type t in components)
                go.AddComponent(t);
            return go;
        }

        public static T UI<T>(string name, Transform parent) where T : Component => UI(name, parent, typeof(T)).GetComponent<T>();

        /// <summary>A Text, translated by its LocalizationText when a key is given.</summary>
        public static Text Label(string name, Transform parent, string key = null)
        {
            var text = UI<Text>(name, parent);
            text.text = key ?? "";
            if (key != null)
                text.gameObject.AddComponent<LocalizationText>().m_Key = key;
            return text;
        }

        /// <summary>A button with its "Text" child and the listener the editor would have wired.</summary>
        public static Button Button(string name, Transform parent, string key, UnityAction onClick = null)
        {
            var button = UI(name, parent, typeof(Image), typeof(UnityEngine.UI.Button)).GetComponent<UnityEngine.UI.Button>();
            Label("Text", button.transform, key);
            if (onClick != null)
                button.onClick.AddListener(onClick);
            return button;
        }

        public static Image Image(string name, Transform parent, bool active = true)
        {
            var image = UI<Image>(name, parent);
            image.sprite = Blank(name);
            image.gameObject.SetActive(active);
            return image;
        }

        /// <summary>An object of a serializable class, with its serialized fields set.</summary>
        public static object New(Type type, params (string field, object value)[] fields)
        {
            object value = Activator.CreateInstance(type, true);
            foreach (var f in fields)
                value.Set(f.field, f.value);
            return value;
        }

        /// <summary>A silent clip of that length.</summary>
        public static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

        /// <summary>Missing art: a blank placeholder.</summary>
        public static Sprite Blank(string name) => new Sprite { name = name };

        public static GameObject Inactive(GameObject go)
        {
            go.SetActive(false);
            return go;
        }

        /// <summary>A prefab, registered as a resource under Prefabs/.</summary>
        public static GameObject Prefab(string name, Action<GameObject> build)
        {
            GameObject prefab = Engine.Prefab(() =>
            {
                var go = UI(name, null);
                build(go);
                return go;
            });
            Engine.Resources["Prefabs/" + name] = prefab;
            return prefab;
        }
    }
}
