// Stand-in for Unity's UI Toolkit: what the editor and player do around the UI (importing .uxml, clicking, navigating).
using System;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.UIElements;

namespace UnityStandIn
{
    public static partial class Host
    {
        // Relative paths resolve against the program's folder first, then the current directory.
        public static VisualTreeAsset Uxml(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, path);
            if (!File.Exists(file)) file = Path.GetFullPath(path);
            XmlDocument xml = new XmlDocument();
            xml.Load(file);
            VisualTreeAsset asset = ScriptableObject.CreateInstance<VisualTreeAsset>();
            asset.name = Path.GetFileNameWithoutExtension(file);
            asset.uxml = xml.DocumentElement;
            return asset;
        }

        public static void Click(Button button) => button.Click();

        // From the panel's focused element (or root when none), bubbling up to the root.
        public static void Navigate(VisualElement root, NavigationMoveEvent.Direction direction)
        {
            VisualElement from = root.panel?.focusController.focusedElement ?? root;
            from.SendEvent(new NavigationMoveEvent { direction = direction });
        }
    }
}
