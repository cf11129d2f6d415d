/*
 * Ranks focus categories with explicit integers, from NoObject at -1 up to Popup at 9.
 */
using UnityEngine;

public enum FocusPriority
{
    /// <summary>
    /// NoObject is the only negative value.
    /// </summary>
    NoObject			= -1,
	InteractiveObject 	= 0,
    World               = 1,
    FlyingItem          = 2,
    InventoryItem       = 3,
    NewsUI              = 4,
	ParentalUI 			= 5,
    ShopUI              = 6,
    Back                = 7,
    UI                  = 8,
    Popup				= 9,
}
