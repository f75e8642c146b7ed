/*
 * Integer ids that name each UI window, passed to UIMgr.Get and UIMgr.Close; the values step by
 * 100.
 */
using UnityEngine;
using GameCore;

namespace GameLogic
{
    static class UUID
    {
        public static readonly int Main = 100;
        public static readonly int Map = 200;
        public static readonly int Game = 300; 
        public static readonly int GameLoading = 400; 
        public static readonly int Singin = 500;
        public static readonly int Settings = 600; 
        public static readonly int PopupTips = 700;
        public static readonly int Shop = 800;
        public static readonly int BuyItem = 900;
        public static readonly int Tutorial = 1000;

        public static readonly int Waiting = 1100;
    }
}
