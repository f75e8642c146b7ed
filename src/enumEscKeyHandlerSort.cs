/// <summary>
/// Back-key handler priorities: a higher value is asked first, so a popup closes before the screen under it.
/// </summary>
public enum enumEscKeyHandlerSort
{
    enumEscKeyHandlerSort_None = 0,
    enumEscKeyHandlerSort_MainUI,
    enumEscKeyHandlerSort_Map,
    enumEscKeyHandlerSort_Game,
    enumEscKeyHandlerSort_MapGetGift,
    enumEscKeyHandlerSort_GameBuyItem,
    enumEscKeyHandlerSort_Shop,
    enumEscKeyHandlerSort_Shop_BuyItemResult,
    enumEscKeyHandlerSort_Setting,
    enumEscKeyHandlerSort_Sign,
    enumEscKeyHandlerSort_Tutorial,
    enumEscKeyHandlerSort_Tips,
}
