/*
 * Shows menus from an inspector list by index and can remember the opened one as current, so a
 * later OpenMenu call with closeCurrent hides it first; MessageMenu writes a message into its
 * Text. An index outside menus throws.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.Menus
{
    public class MenuManager : Singleton<MenuManager>
    {
        [System.Serializable]
        public class Menu
        {
            public GameObject menu;
        }

        public List<Menu> menus = new List<Menu>();

        private Menu current;

        public Menu OpenMenu(int index, bool closeCurrent, bool makeCurrent)
        {
            if (closeCurrent && current != null)
                current.menu.SetActive(false);

            Menu opened = menus[index];
            opened.menu.SetActive(true);
            // Without makeCurrent the menu stays open on the next closeCurrent call, since only
            // current is hidden.
            if (makeCurrent)
                current = opened;
            return opened;
        }
    }

    public class MessageMenu : MonoBehaviour
    {
        public Text messageText;

        public string message
        {
            set { messageText.text = value; }
        }
    }
}
