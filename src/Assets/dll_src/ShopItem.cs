/*
 * A shop page's component holding the id that ScrollSnapSelector hands back.
 */
using UnityEngine;

// ショップのスクロールビューの1ページ：アバターID、または修理キットのID（負の値）
public class ShopItem : MonoBehaviour
{
    public int id;
}
