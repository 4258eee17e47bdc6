/*
 * Singleton holding named menus with draw callbacks, the active menu's index and a black
 * background texture.
 */
using UnityEngine;
using System.Collections.Generic;

public class Cheats : SingletonMonobehavior<Cheats>
{
    List<Menu> menus;
    private int activeMenu;

    private class Menu
    {
        public string name;
        public System.Action drawFunc;
    }

    public Texture2D blackBG;
}
