/*
 * Serializable store product entry: game-side type and enum, Unity IAP ProductType, product ids,
 * and the display title, value, icon and mark styling.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace tapSolder
{
    [Serializable]
    public class PurchaseInfo
    {
        public GameProductType type;
        public GameProductEnum gameProduct;
        public ProductType behavior;

        public string productId;
        public string productIdIOS;

        public string productTitle;
        public int productValue;
        public Sprite productIcon;
        public Sprite markOutlineSprite;
        public bool outlineMark;
        public string txtMark;        
    }
}
