using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameCore.UGUI
{
    /// <summary>
    /// The game's drop-down (the settings' language list). A click opens the list under it, one
    /// "Item i: text" toggle an option; picking one sets value, which raises onValueChanged, and closes
    /// the list. A click on the drop-down itself while the list is open closes it.
    /// </summary>
    public class CUIDropdown : Dropdown, IPointerClickHandler
    {
        [NonSerialized]
        private GameObject list;

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            if (list != null)
            {
                Hide();
                return;
            }
            list = new GameObject("Dropdown List", typeof(RectTransform));
            list.transform.SetParent(transform, false);
            for (int i = 0; i < options.Count; i++)
            {
                int idx = i;
                GameObject item = new GameObject("Item " + i + ": " + options[i].text, typeof(RectTransform));
                item.transform.SetParent(list.transform, false);
                item.AddComponent<Text>().text = options[i].text;
                Toggle toggle = item.AddComponent<Toggle>();
                toggle.isOn = i == value;
                toggle.onValueChanged.AddListener((bool _) => OnSelectItem(idx));
            }
        }

        private void OnSelectItem(int idx)
        {
            Hide();
            value = idx;
        }

        private void Hide()
        {
            if (list != null)
            {
                list.SetActive(false);
                Destroy(list);
                list = null;
            }
        }

        protected override void OnDisable()
        {
            Hide();
            base.OnDisable();
        }
    }
}
